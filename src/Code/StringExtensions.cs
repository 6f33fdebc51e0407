using System.Globalization;
using System.Linq;
using System.Text;

namespace TortaTor.BusinessLogic.Code
{
    public static class StringExtensions
    {
        /// <summary>
        /// "České Budějovice" gives "Ceske Budejovice": decomposes, drops the combining marks and
        /// composes again.
        /// </summary>
        public static string RemoveDiacritics(this string text)
        {
            var letters = text.Normalize(NormalizationForm.FormD)
                              .Where(c => CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark)
                              .ToArray();

            return new string(letters).Normalize(NormalizationForm.FormC);
        }
    }
}
