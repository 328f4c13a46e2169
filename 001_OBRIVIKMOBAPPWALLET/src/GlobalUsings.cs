global using OBRIVIK.MOB.APP.WALLET.Helpers;
global using OBRIVIK.MOB.APP.WALLET.Models.Dtos;
global using OBRIVIK.MOB.APP.WALLET.Services;
