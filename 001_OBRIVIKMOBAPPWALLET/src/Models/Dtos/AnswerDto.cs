namespace OBRIVIK.MOB.APP.WALLET.Models.Dtos
{
    /// <summary>
    /// Question is typed as object, so its shape depends on whatever JSON the server sends.
    /// </summary>
    public class AnswerDto
    {
        #region Properties

        /// <summary>
        /// Gets or sets the answer
        /// </summary>
        /// <value>The answer.</value>
        public string Answer { get; set; }

        /// <summary>
        /// Gets or sets the poll identifier
        /// </summary>
        /// <value>The poll identifier.</value>
        public int PollId { get; set; }

        /// <summary>
        /// Gets or sets the question.
        /// </summary>
        /// <value>The question.</value>
        public object Question { get; set; }
        #endregion
    }
}
