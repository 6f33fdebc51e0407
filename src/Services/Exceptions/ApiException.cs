/*
 * Raised for API replies with a failure status. It carries the server's message as Message and its
 * list of errors in Errors.
 */
using System;
using System.Collections.Generic;
using TortaTor.BusinessLogic.Data;
using TortaTor.BusinessLogic.Services.Responses;
using JetBrains.Annotations;

namespace TortaTor.BusinessLogic.Services.Exceptions
{
    public class ApiException : Exception
    {
        [NotNull]
        public List<Error> Errors { get; }

        /// <summary>
        /// errorResponse must not be null, since its Message is read while calling the base
        /// constructor.
        /// </summary>
        public ApiException([NotNull] ErrorResponse errorResponse, [CanBeNull] Exception e) : base(errorResponse.Message, e)
        {
            Errors = errorResponse.Errors;
        }
    }
}
