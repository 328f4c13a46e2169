namespace OBRIVIK.MOB.APP.WALLET.Models.Requests
{
    /// <summary>
    /// The questions of the cancel-account poll.
    /// </summary>
    public class QuestionGetListRequest : BaseRequest
    {
    }
}
