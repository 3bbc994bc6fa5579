/*
 * Parses two text fields as floats, converts each to FPint, shows the converted values, applies
 * the operator picked by the radio buttons and writes the result into a text box.
 * InitializeComponent builds and places the controls and wires the compute button's Click event to
 * computeButton_Click, so the constructor must run it before the form is shown.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace PoRoBa
{
	public class MathTester : System.Windows.Forms.Form
	{
		private System.Windows.Forms.TextBox operandA;
		private System.Windows.Forms.RadioButton radioPlus;
		private System.Windows.Forms.RadioButton radioMinus;
		private System.Windows.Forms.RadioButton radioProduct;
		private System.Windows.Forms.RadioButton radioQuotient;
		private System.Windows.Forms.TextBox operandB;
		private System.Windows.Forms.TextBox resultBox;
		private System.Windows.Forms.Label labelResult;
		private System.Windows.Forms.Button computeButton;
        private System.Windows.Forms.TextBox aConverted;
        private System.Windows.Forms.TextBox bConverted;

		public MathTester()
		{
			//
			// Erforderlich für die Unterstützung des Windows Form-Designers
			//
			InitializeComponent();
		}


		/// <summary>
		/// Only forwards to the base class; the form holds no extra resources of its own to release
		/// here.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );
		}


        #region Vom Windows Form-Designer generierter Code

		private void InitializeComponent()
		{
            this.operandA = new System.Windows.Forms.TextBox();
            this.radioPlus = new System.Windows.Forms.RadioButton();
            this.radioMinus = new System.Windows.Forms.RadioButton();
            this.radioProduct = new System.Windows.Forms.RadioButton();
            this.radioQuotient = new System.Windows.Forms.RadioButton();
            this.operandB = new System.Windows.Forms.TextBox();
            this.resultBox = new System.Windows.Forms.TextBox();
            this.labelResult = new System.Windows.Forms.Label();
            this.aConverted = new System.Windows.Forms.TextBox();
            this.bConverted = new System.Windows.Forms.TextBox();
            this.computeButton = new System.Windows.Forms.Button();
            // 
            // operandA
            // 
            this.operandA.Location = new System.Drawing.Point(8, 16);
            this.operandA.Size = new System.Drawing.Size(72, 20);
            this.operandA.Text = "0.0";
            // 
            // radioPlus
            // 
            this.radioPlus.Checked = true;
            this.radioPlus.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular);
            this.radioPlus.Location = new System.Drawing.Point(104, 6);
            this.radioPlus.Size = new System.Drawing.Size(40, 20);
            this.radioPlus.Text = "+";
            // 
            // radioMinus
            // 
            this.radioMinus.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular);
            this.radioMinus.Location = new System.Drawing.Point(104, 24);
            this.radioMinus.Size = new System.Drawing.Size(40, 20);
            this.radioMinus.Text = "-";
            // 
            // radioProduct
            // 
            this.radioProduct.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular);
            this.radioProduct.Location = new System.Drawing.Point(104, 42);
            this.radioProduct.Size = new System.Drawing.Size(40, 20);
            this.radioProduct.Text = "*";
            // 
            // radioQuotient
            // 
            this.radioQuotient.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular);
            this.radioQuotient.Location = new System.Drawing.Point(104, 60);
            this.radioQuotient.Size = new System.Drawing.Size(40, 20);
            this.radioQuotient.Text = "/";
            // 
            // operandB
            // 
            this.operandB.Location = new System.Drawing.Point(144, 16);
            this.operandB.Size = new System.Drawing.Size(72, 20);
            this.operandB.Text = "0.0";
            // 
            // resultBox
            // 
            this.resultBox.Location = new System.Drawing.Point(144, 96);
            this.resultBox.Size = new System.Drawing.Size(72, 20);
            this.resultBox.Text = "";
            // 
            // labelResult
            // 
            this.labelResult.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular);
            this.labelResult.Location = new System.Drawing.Point(112, 96);
            this.labelResult.Size = new System.Drawing.Size(32, 16);
            this.labelResult.Text = "=";
            this.labelResult.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // aConverted
            // 
            this.aConverted.Location = new System.Drawing.Point(8, 35);
            this.aConverted.ReadOnly = true;
            this.aConverted.Size = new System.Drawing.Size(88, 20);
            this.aConverted.Text = "converted:";
            // 
            // bConverted
            // 
            this.bConverted.Location = new System.Drawing.Point(144, 35);
            this.bConverted.ReadOnly = true;
            this.bConverted.Size = new System.Drawing.Size(88, 20);
            this.bConverted.Text = "converted:";
            // 
            // computeButton
            // 
            this.computeButton.Location = new System.Drawing.Point(8, 96);
            this.computeButton.Size = new System.Drawing.Size(64, 56);
            this.computeButton.Text = "compute";
            this.computeButton.Click += new System.EventHandler(this.computeButton_Click);
            // 
            // MathTester
            // 
            this.ClientSize = new System.Drawing.Size(240, 300);
            this.Controls.Add(this.computeButton);
            this.Controls.Add(this.bConverted);
            this.Controls.Add(this.aConverted);
            this.Controls.Add(this.labelResult);
            this.Controls.Add(this.resultBox);
            this.Controls.Add(this.operandB);
            this.Controls.Add(this.radioQuotient);
            this.Controls.Add(this.radioProduct);
            this.Controls.Add(this.radioMinus);
            this.Controls.Add(this.radioPlus);
            this.Controls.Add(this.operandA);
            this.Text = "MathTester";
        }
        #endregion

        private void computeButton_Click(object sender, System.EventArgs e)
        {
            // The text must parse as a float in the current culture; else the result box says so.
            float a, b;
            // The || short-circuits, so when operand A fails to parse, operand B is not parsed at
            // all.
            if (!float.TryParse(operandA.Text, out a) || !float.TryParse(operandB.Text, out b))
            {
                resultBox.Text = "no number";
                return;
            }

            FPint aFPint = (FPint)a;
            FPint bFPint = (FPint)b;

            aConverted.Text = aFPint.ToString();
            bConverted.Text = bFPint.ToString();

            // The result stays 0 if none of the four radio buttons is checked; radioPlus starts
            // checked.
            FPint result=(FPint)0;

            if (radioPlus.Checked)
            {
                result = aFPint + bFPint;
            }
            else if (radioMinus.Checked)
            {
                result = aFPint - bFPint;
            }
            else if (radioProduct.Checked)
            {
                result = aFPint * bFPint;
            }
            else if (radioQuotient.Checked)
            {
                // FPint division by zero throws; an operand that converts to 0 is reported.
                if (bFPint == 0)
                {
                    resultBox.Text = "division by 0";
                    return;
                }
                result = aFPint / bFPint;
            }

            // Concatenating with an empty string turns the FPint into text through its ToString.
            resultBox.Text = "" + result;
        }
    }
}
