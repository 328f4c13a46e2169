/*
 * Models the outcome of an API call as a type flag, an optional code, an error message and a
 * session token, and a generic subclass adds a typed result. Constructors cover the common shapes.
 * Only the result-taking constructor picks the type itself, setting it to Success.
 */
using OBRIVIK.MOB.APP.WALLET.Enums;
using System;

namespace OBRIVIK.MOB.APP.WALLET.Models
{
    public class ApiResponse
    {
        public string Code { get; set; }
        public ApiResponseType Type { get; set; }
        public string ErrorMessage { get; set; }
        public string TokenSession { get; set; }

        /// <summary>
        /// Leaves Type at the enum's default value and every string null.
        /// </summary>
        public ApiResponse()
        {

        }

        public ApiResponse(ApiResponseType type)
        {
            Type = type;
        }

        public ApiResponse(ApiResponseType type, string errorMessage)
        {
            Type = type;
            ErrorMessage = errorMessage;
        }

        public ApiResponse(string code, ApiResponseType type, string errorMessage)
        {
            Code = code;
            Type = type;
            ErrorMessage = errorMessage;
        }
    }
    public class ApiResponse<T> : ApiResponse
    {
        public T Result { get; set; }


        public ApiResponse()
        {

        }

        public ApiResponse(ApiResponseType type) : base(type)
        {

        }

        public ApiResponse(ApiResponseType type, string errorMessage) : base(type, errorMessage)
        {

        }

        /// <summary>
        /// Wrapping a result marks the response as Success, while Code and ErrorMessage stay null.
        /// </summary>
        public ApiResponse(T result)
        {
            Result = result;
            Type = ApiResponseType.Success;
        }

        /// <summary>
        /// Assigns the base properties directly, which has the same effect as chaining to the
        /// matching base constructor.
        /// </summary>
        public ApiResponse(string code, ApiResponseType type, string errorMessage)
        {
            Code = code;
            Type = type;
            ErrorMessage = errorMessage;
        }
    }
}
