using System.Windows.Forms;

namespace Autodesk.Consulting.C3D.Aquaplaning
{
    partial class frmDrip
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmDrip));
            lblSurface = new Label();
            cmbSurface = new ComboBox();
            btnDrip = new Button();
            grpAquaplaning = new GroupBox();
            chkFriction = new CheckBox();
            lblFriction = new Label();
            cmbDesignSpeed = new ComboBox();
            lblDesignSpeed = new Label();
            btnTerminator = new Button();
            lblAquaplaningCalcs2 = new Label();
            lblAquaplaningCalcs1 = new Label();
            lblAquaplaningResult = new Label();
            lblLimit = new Label();
            txtLimit = new TextBox();
            lblIntensity = new Label();
            txtIntensity = new TextBox();
            lblTextureDepth = new Label();
            txtTextureDepth = new TextBox();
            lblIntersect = new Label();
            lblTerminator = new Label();
            txtIntersection = new TextBox();
            txtTerminator = new TextBox();
            lblWarnings = new Label();
            lblCoordinates = new Label();
            txtCoordX = new TextBox();
            txtCoordY = new TextBox();
            lblX = new Label();
            lblY = new Label();
            btnPoint = new Button();
            btnReport = new Button();
            grpAquaplaning.SuspendLayout();
            SuspendLayout();
            // 
            // lblSurface
            // 
            lblSurface.AutoSize = true;
            lblSurface.Location = new System.Drawing.Point(28, 32);
            lblSurface.Margin = new Padding(6, 0, 6, 0);
            lblSurface.Name = "lblSurface";
            lblSurface.Size = new System.Drawing.Size(98, 32);
            lblSurface.TabIndex = 0;
            lblSurface.Text = "Surface:";
            // 
            // cmbSurface
            // 
            cmbSurface.FormattingEnabled = true;
            cmbSurface.Location = new System.Drawing.Point(26, 79);
            cmbSurface.Margin = new Padding(6, 7, 6, 7);
            cmbSurface.Name = "cmbSurface";
            cmbSurface.Size = new System.Drawing.Size(405, 40);
            cmbSurface.TabIndex = 1;
            cmbSurface.SelectedIndexChanged += cmbSurface_SelectedIndexChanged;
            // 
            // btnDrip
            // 
            btnDrip.Location = new System.Drawing.Point(459, 74);
            btnDrip.Margin = new Padding(6, 7, 6, 7);
            btnDrip.Name = "btnDrip";
            btnDrip.Size = new System.Drawing.Size(162, 57);
            btnDrip.TabIndex = 2;
            btnDrip.Text = "Drip!";
            btnDrip.UseVisualStyleBackColor = true;
            btnDrip.Click += btnDrip_Click;
            // 
            // grpAquaplaning
            // 
            grpAquaplaning.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            grpAquaplaning.Controls.Add(chkFriction);
            grpAquaplaning.Controls.Add(lblFriction);
            grpAquaplaning.Controls.Add(cmbDesignSpeed);
            grpAquaplaning.Controls.Add(lblDesignSpeed);
            grpAquaplaning.Controls.Add(btnTerminator);
            grpAquaplaning.Controls.Add(lblAquaplaningCalcs2);
            grpAquaplaning.Controls.Add(lblAquaplaningCalcs1);
            grpAquaplaning.Controls.Add(lblAquaplaningResult);
            grpAquaplaning.Controls.Add(lblLimit);
            grpAquaplaning.Controls.Add(txtLimit);
            grpAquaplaning.Controls.Add(lblIntensity);
            grpAquaplaning.Controls.Add(txtIntensity);
            grpAquaplaning.Controls.Add(lblTextureDepth);
            grpAquaplaning.Controls.Add(txtTextureDepth);
            grpAquaplaning.Controls.Add(lblIntersect);
            grpAquaplaning.Controls.Add(lblTerminator);
            grpAquaplaning.Controls.Add(txtIntersection);
            grpAquaplaning.Controls.Add(txtTerminator);
            grpAquaplaning.Location = new System.Drawing.Point(28, 268);
            grpAquaplaning.Margin = new Padding(6, 7, 6, 7);
            grpAquaplaning.Name = "grpAquaplaning";
            grpAquaplaning.Padding = new Padding(6, 7, 6, 7);
            grpAquaplaning.Size = new System.Drawing.Size(594, 798);
            grpAquaplaning.TabIndex = 4;
            grpAquaplaning.TabStop = false;
            grpAquaplaning.Text = "Aquaplaning";
            // 
            // chkFriction
            // 
            chkFriction.AutoSize = true;
            chkFriction.Location = new System.Drawing.Point(332, 414);
            chkFriction.Margin = new Padding(6, 7, 6, 7);
            chkFriction.Name = "chkFriction";
            chkFriction.Size = new System.Drawing.Size(80, 36);
            chkFriction.TabIndex = 27;
            chkFriction.Text = "Yes";
            chkFriction.UseVisualStyleBackColor = true;
            chkFriction.CheckedChanged += chkFriction_CheckedChanged;
            // 
            // lblFriction
            // 
            lblFriction.AutoSize = true;
            lblFriction.Location = new System.Drawing.Point(15, 416);
            lblFriction.Margin = new Padding(6, 0, 6, 0);
            lblFriction.Name = "lblFriction";
            lblFriction.Size = new System.Drawing.Size(254, 32);
            lblFriction.TabIndex = 25;
            lblFriction.Text = "Friction demand high?";
            // 
            // cmbDesignSpeed
            // 
            cmbDesignSpeed.FormattingEnabled = true;
            cmbDesignSpeed.Location = new System.Drawing.Point(332, 330);
            cmbDesignSpeed.Margin = new Padding(6, 7, 6, 7);
            cmbDesignSpeed.Name = "cmbDesignSpeed";
            cmbDesignSpeed.Size = new System.Drawing.Size(212, 40);
            cmbDesignSpeed.TabIndex = 24;
            cmbDesignSpeed.SelectedIndexChanged += cmbDesignSpeed_SelectedIndexChanged;
            // 
            // lblDesignSpeed
            // 
            lblDesignSpeed.AutoSize = true;
            lblDesignSpeed.Location = new System.Drawing.Point(15, 337);
            lblDesignSpeed.Margin = new Padding(6, 0, 6, 0);
            lblDesignSpeed.Name = "lblDesignSpeed";
            lblDesignSpeed.Size = new System.Drawing.Size(236, 32);
            lblDesignSpeed.TabIndex = 23;
            lblDesignSpeed.Text = "Design speed (km/h)";
            // 
            // btnTerminator
            // 
            btnTerminator.Image = (System.Drawing.Image)resources.GetObject("btnTerminator.Image");
            btnTerminator.Location = new System.Drawing.Point(6, 94);
            btnTerminator.Margin = new Padding(6, 7, 6, 7);
            btnTerminator.Name = "btnTerminator";
            btnTerminator.Size = new System.Drawing.Size(54, 62);
            btnTerminator.TabIndex = 21;
            btnTerminator.UseVisualStyleBackColor = true;
            btnTerminator.Click += btnTerminator_Click;
            // 
            // lblAquaplaningCalcs2
            // 
            lblAquaplaningCalcs2.AutoSize = true;
            lblAquaplaningCalcs2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            lblAquaplaningCalcs2.Location = new System.Drawing.Point(15, 610);
            lblAquaplaningCalcs2.Margin = new Padding(6, 0, 6, 0);
            lblAquaplaningCalcs2.Name = "lblAquaplaningCalcs2";
            lblAquaplaningCalcs2.Size = new System.Drawing.Size(222, 26);
            lblAquaplaningCalcs2.TabIndex = 20;
            lblAquaplaningCalcs2.Text = "lblAquaplaningCalcs2";
            // 
            // lblAquaplaningCalcs1
            // 
            lblAquaplaningCalcs1.AutoSize = true;
            lblAquaplaningCalcs1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            lblAquaplaningCalcs1.Location = new System.Drawing.Point(15, 556);
            lblAquaplaningCalcs1.Margin = new Padding(6, 0, 6, 0);
            lblAquaplaningCalcs1.Name = "lblAquaplaningCalcs1";
            lblAquaplaningCalcs1.Size = new System.Drawing.Size(222, 26);
            lblAquaplaningCalcs1.TabIndex = 19;
            lblAquaplaningCalcs1.Text = "lblAquaplaningCalcs1";
            // 
            // lblAquaplaningResult
            // 
            lblAquaplaningResult.AutoSize = true;
            lblAquaplaningResult.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            lblAquaplaningResult.Location = new System.Drawing.Point(11, 657);
            lblAquaplaningResult.Margin = new Padding(6, 0, 6, 0);
            lblAquaplaningResult.Name = "lblAquaplaningResult";
            lblAquaplaningResult.Size = new System.Drawing.Size(273, 30);
            lblAquaplaningResult.TabIndex = 18;
            lblAquaplaningResult.Text = "lblAquaplaningResult";
            // 
            // lblLimit
            // 
            lblLimit.AutoSize = true;
            lblLimit.Location = new System.Drawing.Point(17, 490);
            lblLimit.Margin = new Padding(6, 0, 6, 0);
            lblLimit.Name = "lblLimit";
            lblLimit.Size = new System.Drawing.Size(271, 32);
            lblLimit.TabIndex = 17;
            lblLimit.Text = "Aquaplaning Limit (mm)";
            // 
            // txtLimit
            // 
            txtLimit.Location = new System.Drawing.Point(334, 482);
            txtLimit.Margin = new Padding(6, 7, 6, 7);
            txtLimit.Name = "txtLimit";
            txtLimit.Size = new System.Drawing.Size(212, 39);
            txtLimit.TabIndex = 16;
            // 
            // lblIntensity
            // 
            lblIntensity.AutoSize = true;
            lblIntensity.Location = new System.Drawing.Point(15, 263);
            lblIntensity.Margin = new Padding(6, 0, 6, 0);
            lblIntensity.Name = "lblIntensity";
            lblIntensity.Size = new System.Drawing.Size(284, 32);
            lblIntensity.TabIndex = 15;
            lblIntensity.Text = "Rainfall Intensity (mm/hr)";
            // 
            // txtIntensity
            // 
            txtIntensity.Location = new System.Drawing.Point(332, 256);
            txtIntensity.Margin = new Padding(6, 7, 6, 7);
            txtIntensity.Name = "txtIntensity";
            txtIntensity.Size = new System.Drawing.Size(212, 39);
            txtIntensity.TabIndex = 14;
            // 
            // lblTextureDepth
            // 
            lblTextureDepth.AutoSize = true;
            lblTextureDepth.Location = new System.Drawing.Point(15, 190);
            lblTextureDepth.Margin = new Padding(6, 0, 6, 0);
            lblTextureDepth.Name = "lblTextureDepth";
            lblTextureDepth.Size = new System.Drawing.Size(225, 32);
            lblTextureDepth.TabIndex = 13;
            lblTextureDepth.Text = "Texture depth (mm)";
            // 
            // txtTextureDepth
            // 
            txtTextureDepth.Location = new System.Drawing.Point(332, 182);
            txtTextureDepth.Margin = new Padding(6, 7, 6, 7);
            txtTextureDepth.Name = "txtTextureDepth";
            txtTextureDepth.Size = new System.Drawing.Size(212, 39);
            txtTextureDepth.TabIndex = 12;
            // 
            // lblIntersect
            // 
            lblIntersect.AutoSize = true;
            lblIntersect.Location = new System.Drawing.Point(327, 49);
            lblIntersect.Margin = new Padding(6, 0, 6, 0);
            lblIntersect.Name = "lblIntersect";
            lblIntersect.Size = new System.Drawing.Size(234, 32);
            lblIntersect.TabIndex = 3;
            lblIntersect.Text = "Intersection Number";
            // 
            // lblTerminator
            // 
            lblTerminator.AutoSize = true;
            lblTerminator.Location = new System.Drawing.Point(15, 49);
            lblTerminator.Margin = new Padding(6, 0, 6, 0);
            lblTerminator.Name = "lblTerminator";
            lblTerminator.Size = new System.Drawing.Size(246, 32);
            lblTerminator.TabIndex = 2;
            lblTerminator.Text = "Point CodeTerminator";
            // 
            // txtIntersection
            // 
            txtIntersection.Location = new System.Drawing.Point(332, 101);
            txtIntersection.Margin = new Padding(6, 7, 6, 7);
            txtIntersection.Name = "txtIntersection";
            txtIntersection.Size = new System.Drawing.Size(212, 39);
            txtIntersection.TabIndex = 1;
            // 
            // txtTerminator
            // 
            txtTerminator.Location = new System.Drawing.Point(74, 101);
            txtTerminator.Margin = new Padding(6, 7, 6, 7);
            txtTerminator.Name = "txtTerminator";
            txtTerminator.Size = new System.Drawing.Size(212, 39);
            txtTerminator.TabIndex = 0;
            // 
            // lblWarnings
            // 
            lblWarnings.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            lblWarnings.AutoSize = true;
            lblWarnings.Location = new System.Drawing.Point(22, 1094);
            lblWarnings.Margin = new Padding(6, 0, 6, 0);
            lblWarnings.Name = "lblWarnings";
            lblWarnings.Size = new System.Drawing.Size(139, 32);
            lblWarnings.TabIndex = 9;
            lblWarnings.Text = "lblWarnings";
            // 
            // lblCoordinates
            // 
            lblCoordinates.AutoSize = true;
            lblCoordinates.Location = new System.Drawing.Point(28, 150);
            lblCoordinates.Margin = new Padding(6, 0, 6, 0);
            lblCoordinates.Name = "lblCoordinates";
            lblCoordinates.Size = new System.Drawing.Size(147, 32);
            lblCoordinates.TabIndex = 10;
            lblCoordinates.Text = "Coordinates:";
            // 
            // txtCoordX
            // 
            txtCoordX.Location = new System.Drawing.Point(136, 194);
            txtCoordX.Margin = new Padding(6, 7, 6, 7);
            txtCoordX.Name = "txtCoordX";
            txtCoordX.Size = new System.Drawing.Size(212, 39);
            txtCoordX.TabIndex = 11;
            // 
            // txtCoordY
            // 
            txtCoordY.Location = new System.Drawing.Point(405, 194);
            txtCoordY.Margin = new Padding(6, 7, 6, 7);
            txtCoordY.Name = "txtCoordY";
            txtCoordY.Size = new System.Drawing.Size(212, 39);
            txtCoordY.TabIndex = 12;
            // 
            // lblX
            // 
            lblX.AutoSize = true;
            lblX.Location = new System.Drawing.Point(93, 204);
            lblX.Margin = new Padding(6, 0, 6, 0);
            lblX.Name = "lblX";
            lblX.Size = new System.Drawing.Size(33, 32);
            lblX.TabIndex = 13;
            lblX.Text = "X:";
            // 
            // lblY
            // 
            lblY.AutoSize = true;
            lblY.Location = new System.Drawing.Point(366, 202);
            lblY.Margin = new Padding(6, 0, 6, 0);
            lblY.Name = "lblY";
            lblY.Size = new System.Drawing.Size(32, 32);
            lblY.TabIndex = 14;
            lblY.Text = "Y:";
            // 
            // btnPoint
            // 
            btnPoint.Image = (System.Drawing.Image)resources.GetObject("btnPoint.Image");
            btnPoint.Location = new System.Drawing.Point(35, 190);
            btnPoint.Margin = new Padding(6, 7, 6, 7);
            btnPoint.Name = "btnPoint";
            btnPoint.Size = new System.Drawing.Size(54, 62);
            btnPoint.TabIndex = 22;
            btnPoint.UseVisualStyleBackColor = true;
            btnPoint.Click += btnPoint_Click;
            // 
            // btnReport
            // 
            btnReport.Location = new System.Drawing.Point(459, 999);
            btnReport.Margin = new Padding(6, 7, 6, 7);
            btnReport.Name = "btnReport";
            btnReport.Size = new System.Drawing.Size(162, 57);
            btnReport.TabIndex = 23;
            btnReport.Text = "Report";
            btnReport.UseVisualStyleBackColor = true;
            btnReport.Click += btnReport_Click;
            // 
            // frmDrip
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(13F, 32F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(626, 1089);
            Controls.Add(btnReport);
            Controls.Add(btnPoint);
            Controls.Add(lblY);
            Controls.Add(lblX);
            Controls.Add(txtCoordY);
            Controls.Add(txtCoordX);
            Controls.Add(lblCoordinates);
            Controls.Add(lblWarnings);
            Controls.Add(grpAquaplaning);
            Controls.Add(btnDrip);
            Controls.Add(cmbSurface);
            Controls.Add(lblSurface);
            Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            Margin = new Padding(6, 7, 6, 7);
            MaximumSize = new System.Drawing.Size(652, 1200);
            MinimumSize = new System.Drawing.Size(652, 1160);
            Name = "frmDrip";
            Text = "Aquaplaning";
            FormClosing += frmDrip_FormClosing;
            Load += frmDrip_Load;
            grpAquaplaning.ResumeLayout(false);
            grpAquaplaning.PerformLayout();
            ResumeLayout(false);
            PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label lblSurface;
        private System.Windows.Forms.ComboBox cmbSurface;
        private System.Windows.Forms.Button btnDrip;
        private System.Windows.Forms.GroupBox grpAquaplaning;
        private System.Windows.Forms.Label lblIntersect;
        private System.Windows.Forms.Label lblTerminator;
        private System.Windows.Forms.TextBox txtIntersection;
        private System.Windows.Forms.TextBox txtTerminator;
        private System.Windows.Forms.Label lblLimit;
        private System.Windows.Forms.TextBox txtLimit;
        private System.Windows.Forms.Label lblIntensity;
        private System.Windows.Forms.TextBox txtIntensity;
        private System.Windows.Forms.Label lblTextureDepth;
        private System.Windows.Forms.TextBox txtTextureDepth;
        private System.Windows.Forms.Label lblAquaplaningCalcs2;
        private System.Windows.Forms.Label lblAquaplaningCalcs1;
        private System.Windows.Forms.Label lblAquaplaningResult;
        private System.Windows.Forms.Label lblWarnings;
        private System.Windows.Forms.Button btnTerminator;
        private System.Windows.Forms.Label lblCoordinates;
        private System.Windows.Forms.TextBox txtCoordX;
        private System.Windows.Forms.TextBox txtCoordY;
        private System.Windows.Forms.Label lblX;
        private System.Windows.Forms.Label lblY;
        private System.Windows.Forms.Button btnPoint;
        private System.Windows.Forms.Label lblDesignSpeed;
        private System.Windows.Forms.Button btnReport;
        private System.Windows.Forms.ComboBox cmbDesignSpeed;
        private System.Windows.Forms.Label lblFriction;
        private System.Windows.Forms.CheckBox chkFriction;
        private int[] DesignSpeedArray = { 30, 40, 50, 60, 70, 80, 90, 100, 110, 120 };
    }
}
