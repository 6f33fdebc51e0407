/*
 * Body of a failed API reply: a general message plus the individual errors, each with a path.
 */
using System.Collections.Generic;
using TortaTor.BusinessLogic.Data;

namespace TortaTor.BusinessLogic.Services.Responses
{
    public class ErrorResponse
    {
        public string Message { get; set; }
        public List<Error> Errors { get; set; }
    }
}
