namespace GetActWinCSPT
{
    partial class frmMain
    {
        /// <summary>
        /// 必要なデザイナ変数です。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージ リソースを破棄する場合は true、破棄しない場合は false です。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows フォーム デザイナで生成されたコード

        /// <summary>
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.txtProceMemo = new System.Windows.Forms.TextBox();
            this.txtClassName = new System.Windows.Forms.TextBox();
            this.txtOSType = new System.Windows.Forms.TextBox();
            this.frmTimer = new System.Windows.Forms.Timer(this.components);
            this.txtMessage = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // txtProceMemo
            // 
            this.txtProceMemo.AcceptsReturn = true;
            this.txtProceMemo.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtProceMemo.Location = new System.Drawing.Point(2, 42);
            this.txtProceMemo.Multiline = true;
            this.txtProceMemo.Name = "txtProceMemo";
            this.txtProceMemo.Size = new System.Drawing.Size(610, 120);
            this.txtProceMemo.TabIndex = 8;
            // 
            // txtClassName
            // 
            this.txtClassName.AcceptsReturn = true;
            this.txtClassName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtClassName.Location = new System.Drawing.Point(2, 22);
            this.txtClassName.Multiline = true;
            this.txtClassName.Name = "txtClassName";
            this.txtClassName.Size = new System.Drawing.Size(610, 19);
            this.txtClassName.TabIndex = 7;
            // 
            // txtOSType
            // 
            this.txtOSType.AcceptsReturn = true;
            this.txtOSType.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtOSType.Enabled = false;
            this.txtOSType.Location = new System.Drawing.Point(2, 3);
            this.txtOSType.Multiline = true;
            this.txtOSType.Name = "txtOSType";
            this.txtOSType.Size = new System.Drawing.Size(610, 18);
            this.txtOSType.TabIndex = 6;
            // 
            // frmTimer
            // 
            // 
            // txtMessage
            // 
            this.txtMessage.AcceptsReturn = true;
            this.txtMessage.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtMessage.Location = new System.Drawing.Point(2, 163);
            this.txtMessage.Multiline = true;
            this.txtMessage.Name = "txtMessage";
            this.txtMessage.Size = new System.Drawing.Size(610, 100);
            this.txtMessage.TabIndex = 9;
            // 
            // frmMain
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(614, 263);
            this.Controls.Add(this.txtMessage);
            this.Controls.Add(this.txtProceMemo);
            this.Controls.Add(this.txtClassName);
            this.Controls.Add(this.txtOSType);
            this.Name = "frmMain";
            this.Text = "GetActiveWin-CSPT";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.TextBox txtProceMemo;
        private System.Windows.Forms.TextBox txtClassName;
        private System.Windows.Forms.TextBox txtOSType;
        private System.Windows.Forms.Timer frmTimer;

    }
}
