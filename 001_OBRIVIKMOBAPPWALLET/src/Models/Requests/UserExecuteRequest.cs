/*
 * Carries one user operation to the server on top of the base request, which receives the user and
 * an optional MFA code. The constructors chain. The two-argument one passes a null code to the
 * three-argument one. The poll constructor goes through the two-argument one before it sets the
 * answers. No constructor sets Rating; it is filled only through its property.
 */
using System.Collections.Generic;
using OBRIVIK.MOB.APP.WALLET.Enums;
using OBRIVIK.MOB.APP.WALLET.Models.Dtos;

namespace OBRIVIK.MOB.APP.WALLET.Models.Requests
{
    /// <summary>
    /// A user operation: sign-in, registration, profile, rating or account cancellation.
    /// </summary>
    public class UserExecuteRequest : BaseRequest
    {
        #region Properties

        public UserExecuteOperation Operation { get; set; }

        public RatingDto Rating { get; set; }

        public List<AnswerDto> Answers { get; set; }

        #endregion

        #region Constructors

        public UserExecuteRequest()
        {
        }

        /// <summary>
        /// Same as the three-argument constructor with a null MFA code.
        /// </summary>
        public UserExecuteRequest(UserExecuteOperation operation, UserDto user) : this(operation, user, null)
        {
        }

        public UserExecuteRequest(UserExecuteOperation operation, UserDto user, string codeMfa) : base(user, codeMfa)
        {
            Operation = operation;
        }

        /// <summary>
        /// The answers of the cancel-account poll.
        /// </summary>
        public UserExecuteRequest(UserExecuteOperation operation, List<AnswerDto> answers, UserDto user) : this(operation, user)
        {
            Answers = answers;
        }

        #endregion
    }
}
