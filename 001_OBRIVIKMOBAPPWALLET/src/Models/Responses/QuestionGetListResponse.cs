using System.Collections.Generic;

namespace OBRIVIK.MOB.APP.WALLET.Models.Responses
{
    /// <summary>
    /// The questions of the cancel-account poll.
    /// </summary>
    public class QuestionGetListResponse : BaseResponse
    {
        #region Properties

        public List<QuestionDto> QuestionList { get; set; }

        #endregion
    }
}
