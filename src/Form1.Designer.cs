using System.Windows.Forms;

namespace KckZuzel
{
    partial class Form1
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
            this.components = new System.ComponentModel.Container();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.statusBar = new System.Windows.Forms.FlowLayoutPanel();
            this.startButton = new System.Windows.Forms.Button();
            this.racingTrack = new KckFancyControls.RacingTrackControl();
            this.statusBar.SuspendLayout();
            this.SuspendLayout();
            // 
            // timer1
            // 
            this.timer1.Interval = 50;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // statusBar
            // 
            this.statusBar.Controls.Add(this.startButton);
            this.statusBar.Dock = System.Windows.Forms.DockStyle.Left;
            this.statusBar.Location = new System.Drawing.Point(0, 0);
            this.statusBar.Name = "statusBar";
            this.statusBar.Size = new System.Drawing.Size(132, 506);
            this.statusBar.TabIndex = 1;
            // 
            // startButton
            // 
            this.startButton.Location = new System.Drawing.Point(3, 3);
            this.startButton.Name = "startButton";
            this.startButton.Size = new System.Drawing.Size(123, 23);
            this.startButton.TabIndex = 0;
            this.startButton.Text = "Start";
            this.startButton.UseVisualStyleBackColor = true;
            this.startButton.Click += new System.EventHandler(this.startButton_Click);
            // 
            // racingTrack
            // 
            this.racingTrack.Dock = System.Windows.Forms.DockStyle.Fill;
            this.racingTrack.Location = new System.Drawing.Point(132, 0);
            this.racingTrack.Name = "racingTrack";
            this.racingTrack.Size = new System.Drawing.Size(638, 506);
            this.racingTrack.SvgTrack = null;
            this.racingTrack.TabIndex = 0;
            this.racingTrack.Text = "racingTrackControl1";
            this.racingTrack.Click += new System.EventHandler(this.racingTrack_Click);
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(770, 506);
            this.Controls.Add(this.racingTrack);
            this.Controls.Add(this.statusBar);
            this.KeyPreview = true;
            this.Name = "Form1";
            this.Text = "Form1";
            this.Load += new System.EventHandler(this.Form1_Load);
            this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.Form1_KeyUp);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.Form1_KeyDown);
            this.statusBar.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private KckFancyControls.RacingTrackControl racingTrack;
        private System.Windows.Forms.Timer timer1;
        private FlowLayoutPanel statusBar;
        private Button startButton;
    }
}
