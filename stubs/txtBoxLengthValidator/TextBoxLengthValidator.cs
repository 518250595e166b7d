// Stand-in for the txtBoxLengthValidator control library's TextBoxLengthValidator: a validator that fails when the text
// of the control it validates is longer than MaximumLength (checked on the server).
using System.Web.UI.WebControls;

namespace txtBoxLengthValidator
{
    public class TextBoxLengthValidator : BaseValidator
    {
        public TextBoxLengthValidator()
        {
            // Server-side only: it has no client evaluation function, and Mono's client validation stops at a validator without one.
            EnableClientScript = false;
        }

        /// <summary>
        /// The longest text allowed; 0 (not set) allows any length.
        /// </summary>
        public int MaximumLength
        {
            get
            {
                object o = ViewState["MaximumLength"];
                return o == null ? 0 : (int)o;
            }
            set { ViewState["MaximumLength"] = value; }
        }

        protected override bool EvaluateIsValid()
        {
            string value = GetControlValidationValue(ControlToValidate);
            if (value == null || MaximumLength <= 0)
                return true;
            return value.Length <= MaximumLength;
        }
    }
}
