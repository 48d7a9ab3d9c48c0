/*
 * Masked text box for entering plain digits, nine by default, with a blank prompt so empty
 * positions show nothing. precision rebuilds the mask for a count of integer and decimal digits.
 * nValue and fValue parse the text and give 0 when it does not parse, as when it is empty.
 */
using System.ComponentModel;
using System.Windows.Forms;

namespace ns_Controls {
    public class _NumberTextBox : MaskedTextBox {
        private System.ComponentModel.IContainer components = null;

        public _NumberTextBox() : base() {
            this.InitializeComponent();

            ValidatingType = typeof(int);

            PromptChar = ' ';
            Mask = "000000000";
            ResetOnPrompt = false;
            ResetOnSpace = false;
            AllowPromptAsInput = false;
            TextMaskFormat = MaskFormat.ExcludePromptAndLiterals;
            CutCopyMaskFormat = MaskFormat.ExcludePromptAndLiterals;
            HidePromptOnLeave = true;
        }

        /// <summary>
        /// Example: precision(5, 2) gives mask 00000.00 and switches validation to float; an nCifre
        /// of 0 leaves the mask unchanged.
        /// </summary>
        public void precision(int nCifre, int nZecimale = 0) {
            if (nCifre == 0)
                return;

            string strMask = new string('0', nCifre);

            if(nZecimale > 0) {
                strMask += '.';
                strMask += new string('0', nZecimale);

                ValidatingType = typeof(float);
                TextMaskFormat = MaskFormat.IncludeLiterals;
            }

            Mask = strMask;
        }

        public int nValue { get {
            int n;
            return int.TryParse(Text, out n) ? n : 0;
        } set {
            // Writes the number's ToString text, which the mask then filters.
            Text = value.ToString();
        } }

        public float fValue { get {
            float f;
            return float.TryParse(Text, out f) ? f : 0;
        } set {
            Text = value.ToString();
        } }

        #region Component Designer generated code

        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            components = new System.ComponentModel.Container();
        }

        #endregion
    }
}
