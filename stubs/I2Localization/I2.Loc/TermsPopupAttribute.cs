// Stand-in for I2 Localization: marks a string field as a term picked from the term list (an inspector aid).
using UnityEngine;

namespace I2.Loc
{
    public class TermsPopupAttribute : PropertyAttribute
    {
        public string Filter { get; private set; }

        public TermsPopupAttribute(string filter = null)
        {
            Filter = filter;
        }
    }
}
