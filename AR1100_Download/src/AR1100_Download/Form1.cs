/*
 * Drives a firmware download to an AR1100 through the ARComm IO, Device and Bootloader classes,
 * and shows its progress on a Dundas gauge container. On load it subscribes to IO's static events,
 * binds the static delegate fields to methods that marshal onto the UI thread, and starts mode
 * detection, which may switch the device to HID. Clicking Download resets the gauges, re-checks
 * the mode and hands the chosen hex file to Bootloader. IO then raises file and download status
 * events that move the pointers and recolour the four state indicators. On completion the device
 * is switched back to the mode recorded at detection, unless that mode was already an HID mode.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Dundas.Gauges.Utilities;
using Dundas.Gauges.WinControl;
using ARComm;

namespace AR1100_Download
{
	/// <summary>
	/// Summary description for Form1.
	/// </summary>
	public class Form1 : System.Windows.Forms.Form
	{
		private System.ComponentModel.IContainer components;
        private GaugeContainer gaugeContainer1;
        private Label label_Status;
        private Button button_Download;
        private Label label_Filename;
        private Label label1;
        private Button button_Find;

        #region event/delegate declarations

        /// <summary>
        /// These static fields stay null until Form1_Load assigns them, so any method that calls
        /// through them, such as reset_all_gauges, throws NullReferenceException if run before
        /// load. Being static, they are shared across instances and point at whichever form loaded
        /// last.
        /// </summary>
        public static thread_set_state m_thread_set_state = null;
        public static thread_refresh_gauge m_thread_refresh_gauge = null;
        public static thread_initializeDLL m_thread_initializeDLL = null;
        public static thread_update_status_label m_thread_update_status_label = null;
        public static thread_update_filename_label m_thread_update_filename_label = null;
        public static thread_change_button_state m_thread_change_button_state = null;
        public static thread_change_pointer_value m_thread_change_pointer_value = null;

        #endregion

        /// <summary>
        /// Holds the file index whose progress the three linear gauges currently show. update_gauge
        /// compares each report against it to detect a new file, and reset_all_gauges sets it back
        /// to 0.
        /// </summary>
        private static int m_last_file_index = 0;
        /// <summary>
        /// Set only by initializeDLL; IO_DownloadStatusAvailable reads it to decide whether to
        /// switch the device back after a completed update.
        /// </summary>
        private IO.COMM_MODE m_starting_com_mode;

        /// <summary>
        /// set_state casts these values to indexes into gaugeContainer1.StateIndicators, so the
        /// order must match the Add order in InitializeComponent: FILE 0 is StateIndicator_Blocks,
        /// DOWNLOAD 1 is StateIndicator_Erase, READ 2 is StateIndicator_Download and VERIFY 3 is
        /// StateIndicator_Verify.
        /// </summary>
        public enum INDICATOR
        {
            FILE,
            DOWNLOAD,
            READ,
            VERIFY
        }

        /// <summary>
        /// Each value lies inside the matching State range built in InitializeComponent (Neutral
        /// 0–25, Testing 26–49, Fail 50–75, Pass from 76). set_state, however, only switches on the
        /// enum and writes fill colours, so these numbers are not written to the indicators here.
        /// </summary>
        public enum STATE
        {
            NEUTRAL = 10,
            TESTING = 30,
            PASS = 80,
            FAIL = 60
        }

		/// <summary>
		/// Serves both as the type of m_thread_set_state and as the wrapper set_state uses to
		/// re-invoke itself on the UI thread.
		/// </summary>
		public delegate void thread_set_state(INDICATOR p_ind, STATE p_state);

        /// <summary>
        /// Full path of the hex file picked in the dialog, passed to Bootloader.
        /// </summary>
        string m_file_name = "";

		public Form1()
		{
			InitializeComponent();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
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
            Dundas.Gauges.WinControl.CircularGauge circularGauge1 = new Dundas.Gauges.WinControl.CircularGauge();
            Dundas.Gauges.WinControl.CircularPointer circularPointer1 = new Dundas.Gauges.WinControl.CircularPointer();
            Dundas.Gauges.WinControl.CircularScale circularScale1 = new Dundas.Gauges.WinControl.CircularScale();
            Dundas.Gauges.WinControl.GaugeLabel gaugeLabel1 = new Dundas.Gauges.WinControl.GaugeLabel();
            Dundas.Gauges.WinControl.GaugeLabel gaugeLabel2 = new Dundas.Gauges.WinControl.GaugeLabel();
            Dundas.Gauges.WinControl.GaugeLabel gaugeLabel3 = new Dundas.Gauges.WinControl.GaugeLabel();
            Dundas.Gauges.WinControl.GaugeLabel gaugeLabel4 = new Dundas.Gauges.WinControl.GaugeLabel();
            Dundas.Gauges.WinControl.LinearGauge linearGauge1 = new Dundas.Gauges.WinControl.LinearGauge();
            Dundas.Gauges.WinControl.LinearPointer linearPointer1 = new Dundas.Gauges.WinControl.LinearPointer();
            Dundas.Gauges.WinControl.LinearScale linearScale1 = new Dundas.Gauges.WinControl.LinearScale();
            Dundas.Gauges.WinControl.LinearGauge linearGauge2 = new Dundas.Gauges.WinControl.LinearGauge();
            Dundas.Gauges.WinControl.LinearPointer linearPointer2 = new Dundas.Gauges.WinControl.LinearPointer();
            Dundas.Gauges.WinControl.LinearScale linearScale2 = new Dundas.Gauges.WinControl.LinearScale();
            Dundas.Gauges.WinControl.LinearGauge linearGauge3 = new Dundas.Gauges.WinControl.LinearGauge();
            Dundas.Gauges.WinControl.LinearPointer linearPointer3 = new Dundas.Gauges.WinControl.LinearPointer();
            Dundas.Gauges.WinControl.LinearScale linearScale3 = new Dundas.Gauges.WinControl.LinearScale();
            Dundas.Gauges.WinControl.StateIndicator stateIndicator1 = new Dundas.Gauges.WinControl.StateIndicator();
            Dundas.Gauges.WinControl.State state1 = new Dundas.Gauges.WinControl.State();
            Dundas.Gauges.WinControl.State state2 = new Dundas.Gauges.WinControl.State();
            Dundas.Gauges.WinControl.State state3 = new Dundas.Gauges.WinControl.State();
            Dundas.Gauges.WinControl.State state4 = new Dundas.Gauges.WinControl.State();
            Dundas.Gauges.WinControl.StateIndicator stateIndicator2 = new Dundas.Gauges.WinControl.StateIndicator();
            Dundas.Gauges.WinControl.State state5 = new Dundas.Gauges.WinControl.State();
            Dundas.Gauges.WinControl.State state6 = new Dundas.Gauges.WinControl.State();
            Dundas.Gauges.WinControl.State state7 = new Dundas.Gauges.WinControl.State();
            Dundas.Gauges.WinControl.State state8 = new Dundas.Gauges.WinControl.State();
            Dundas.Gauges.WinControl.StateIndicator stateIndicator3 = new Dundas.Gauges.WinControl.StateIndicator();
            Dundas.Gauges.WinControl.State state9 = new Dundas.Gauges.WinControl.State();
            Dundas.Gauges.WinControl.State state10 = new Dundas.Gauges.WinControl.State();
            Dundas.Gauges.WinControl.State state11 = new Dundas.Gauges.WinControl.State();
            Dundas.Gauges.WinControl.State state12 = new Dundas.Gauges.WinControl.State();
            Dundas.Gauges.WinControl.StateIndicator stateIndicator4 = new Dundas.Gauges.WinControl.StateIndicator();
            Dundas.Gauges.WinControl.State state13 = new Dundas.Gauges.WinControl.State();
            Dundas.Gauges.WinControl.State state14 = new Dundas.Gauges.WinControl.State();
            Dundas.Gauges.WinControl.State state15 = new Dundas.Gauges.WinControl.State();
            Dundas.Gauges.WinControl.State state16 = new Dundas.Gauges.WinControl.State();
            Dundas.Gauges.WinControl.InputValue inputValue1 = new Dundas.Gauges.WinControl.InputValue();
            this.gaugeContainer1 = new Dundas.Gauges.WinControl.GaugeContainer();
            this.label_Status = new System.Windows.Forms.Label();
            this.button_Download = new System.Windows.Forms.Button();
            this.label_Filename = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.button_Find = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.gaugeContainer1)).BeginInit();
            this.SuspendLayout();
            // 
            // gaugeContainer1
            // 
            this.gaugeContainer1.AutoLayout = false;
            this.gaugeContainer1.BackColor = System.Drawing.Color.LightSteelBlue;
            this.gaugeContainer1.BackFrame.Shape = Dundas.Gauges.WinControl.BackFrameShape.Rectangular;
            this.gaugeContainer1.BackFrame.Style = Dundas.Gauges.WinControl.BackFrameStyle.None;
            circularGauge1.BackFrame.FrameWidth = 5F;
            circularGauge1.BackFrame.Shape = Dundas.Gauges.WinControl.BackFrameShape.RoundedRectangular;
            circularGauge1.BackFrame.Style = Dundas.Gauges.WinControl.BackFrameStyle.Edged;
            circularGauge1.Location.X = 0F;
            circularGauge1.Location.Y = 0F;
            circularGauge1.Name = "Default";
            circularGauge1.PivotPoint.X = 50F;
            circularGauge1.PivotPoint.Y = 270F;
            circularPointer1.DampeningEnabled = true;
            circularPointer1.Name = "Default";
            circularPointer1.Type = Dundas.Gauges.WinControl.CircularPointerType.Bar;
            circularPointer1.Width = 0.1F;
            circularGauge1.Pointers.Add(circularPointer1);
            circularScale1.LabelStyle.DistanceFromScale = 0F;
            circularScale1.LabelStyle.Font = new System.Drawing.Font("Microsoft Sans Serif", 5F);
            circularScale1.MajorTickMark.Length = 5F;
            circularScale1.MajorTickMark.Visible = false;
            circularScale1.MajorTickMark.Width = 2F;
            circularScale1.Maximum = 10;
            circularScale1.MinorTickMark.Interval = 1D;
            circularScale1.MinorTickMark.Length = 3F;
            circularScale1.MinorTickMark.Width = 0.1F;
            circularScale1.Name = "Default";
            circularScale1.Radius = 247F;
            circularScale1.StartAngle = 166F;
            circularScale1.SweepAngle = 28F;
            circularScale1.TickMarksOnTop = true;
            circularScale1.Width = 1.666667F;
            circularGauge1.Scales.Add(circularScale1);
            circularGauge1.Size.Height = 100F;
            circularGauge1.Size.Width = 100F;
            this.gaugeContainer1.CircularGauges.Add(circularGauge1);
            gaugeLabel1.BackColor = System.Drawing.Color.Empty;
            gaugeLabel1.BackGradientEndColor = System.Drawing.Color.Empty;
            gaugeLabel1.Location.X = 35.6F;
            gaugeLabel1.Location.Y = 6.7F;
            gaugeLabel1.Name = "Label1";
            gaugeLabel1.Parent = "CircularGauges.Default";
            gaugeLabel1.Size.Height = 22.2F;
            gaugeLabel1.Size.Width = 30F;
            gaugeLabel1.Text = "Files";
            gaugeLabel2.BackColor = System.Drawing.Color.Empty;
            gaugeLabel2.BackGradientEndColor = System.Drawing.Color.Empty;
            gaugeLabel2.Location.X = 32F;
            gaugeLabel2.Location.Y = 53F;
            gaugeLabel2.Name = "Label2";
            gaugeLabel2.Parent = "LinearGauges.Download";
            gaugeLabel2.Size.Height = 35.6F;
            gaugeLabel2.Size.Width = 44.4F;
            gaugeLabel2.Text = "Download";
            gaugeLabel3.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            gaugeLabel3.BackGradientEndColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            gaugeLabel3.Location.X = 39F;
            gaugeLabel3.Location.Y = 53F;
            gaugeLabel3.Name = "Label3";
            gaugeLabel3.Parent = "LinearGauges.Read";
            gaugeLabel3.Size.Height = 35.6F;
            gaugeLabel3.Size.Width = 44.4F;
            gaugeLabel3.Text = "Read";
            gaugeLabel4.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            gaugeLabel4.BackGradientEndColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            gaugeLabel4.Location.X = 38.88889F;
            gaugeLabel4.Location.Y = 53F;
            gaugeLabel4.Name = "Label4";
            gaugeLabel4.Parent = "LinearGauges.Verify";
            gaugeLabel4.Size.Height = 35.6F;
            gaugeLabel4.Size.Width = 44.4F;
            gaugeLabel4.Text = "Verify";
            this.gaugeContainer1.Labels.Add(gaugeLabel1);
            this.gaugeContainer1.Labels.Add(gaugeLabel2);
            this.gaugeContainer1.Labels.Add(gaugeLabel3);
            this.gaugeContainer1.Labels.Add(gaugeLabel4);
            linearGauge1.BackFrame.FrameWidth = 11F;
            linearGauge1.BackFrame.Shape = Dundas.Gauges.WinControl.BackFrameShape.RoundedRectangular;
            linearGauge1.BackFrame.Style = Dundas.Gauges.WinControl.BackFrameStyle.Edged;
            linearGauge1.Location.X = 8.9F;
            linearGauge1.Location.Y = 75F;
            linearGauge1.Name = "Download";
            linearPointer1.DampeningEnabled = true;
            linearPointer1.DampeningSweepTime = 0.25D;
            linearPointer1.Name = "Default";
            linearPointer1.Placement = Dundas.Gauges.WinControl.Placement.Outside;
            linearPointer1.ThermometerBackColor = System.Drawing.Color.Empty;
            linearPointer1.ThermometerBackGradientEndColor = System.Drawing.Color.Empty;
            linearPointer1.Type = Dundas.Gauges.WinControl.LinearPointerType.Bar;
            linearGauge1.Pointers.Add(linearPointer1);
            linearScale1.Name = "Default";
            linearScale1.Position = 40F;
            linearScale1.TickMarksOnTop = true;
            linearGauge1.Scales.Add(linearScale1);
            linearGauge1.Size.Height = 13.3F;
            linearGauge1.Size.Width = 34.4F;
            linearGauge2.BackFrame.FrameWidth = 11F;
            linearGauge2.BackFrame.Shape = Dundas.Gauges.WinControl.BackFrameShape.RoundedRectangular;
            linearGauge2.BackFrame.Style = Dundas.Gauges.WinControl.BackFrameStyle.Edged;
            linearGauge2.Location.X = 29F;
            linearGauge2.Location.Y = 58F;
            linearGauge2.Name = "Read";
            linearPointer2.DampeningEnabled = true;
            linearPointer2.DampeningSweepTime = 0.25D;
            linearPointer2.Name = "Default";
            linearPointer2.Placement = Dundas.Gauges.WinControl.Placement.Outside;
            linearPointer2.ThermometerBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            linearPointer2.ThermometerBackGradientEndColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            linearPointer2.Type = Dundas.Gauges.WinControl.LinearPointerType.Bar;
            linearGauge2.Pointers.Add(linearPointer2);
            linearScale2.Name = "Default";
            linearScale2.Position = 40F;
            linearScale2.TickMarksOnTop = true;
            linearGauge2.Scales.Add(linearScale2);
            linearGauge2.Size.Height = 13.3F;
            linearGauge2.Size.Width = 34.4F;
            linearGauge3.BackFrame.FrameWidth = 11F;
            linearGauge3.BackFrame.Shape = Dundas.Gauges.WinControl.BackFrameShape.RoundedRectangular;
            linearGauge3.BackFrame.Style = Dundas.Gauges.WinControl.BackFrameStyle.Edged;
            linearGauge3.Location.X = 48.9F;
            linearGauge3.Location.Y = 41F;
            linearGauge3.Name = "Verify";
            linearPointer3.DampeningEnabled = true;
            linearPointer3.DampeningSweepTime = 0.25D;
            linearPointer3.Name = "Default";
            linearPointer3.Placement = Dundas.Gauges.WinControl.Placement.Outside;
            linearPointer3.ThermometerBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            linearPointer3.ThermometerBackGradientEndColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            linearPointer3.Type = Dundas.Gauges.WinControl.LinearPointerType.Bar;
            linearGauge3.Pointers.Add(linearPointer3);
            linearScale3.Name = "Default";
            linearScale3.Position = 40F;
            linearScale3.TickMarksOnTop = true;
            linearGauge3.Scales.Add(linearScale3);
            linearGauge3.Size.Height = 13.3F;
            linearGauge3.Size.Width = 34.4F;
            this.gaugeContainer1.LinearGauges.Add(linearGauge1);
            this.gaugeContainer1.LinearGauges.Add(linearGauge2);
            this.gaugeContainer1.LinearGauges.Add(linearGauge3);
            this.gaugeContainer1.Location = new System.Drawing.Point(12, 12);
            this.gaugeContainer1.Name = "gaugeContainer1";
            this.gaugeContainer1.Size = new System.Drawing.Size(504, 362);
            stateIndicator1.Location.X = 88.9F;
            stateIndicator1.Location.Y = 84.44444F;
            stateIndicator1.Name = "StateIndicator_Blocks";
            stateIndicator1.Parent = "CircularGauges.Default";
            stateIndicator1.Size.Height = 7F;
            stateIndicator1.Size.Width = 18F;
            state1.FillColor = System.Drawing.Color.LawnGreen;
            state1.FillGradientEndColor = System.Drawing.Color.DarkOliveGreen;
            state1.Name = "Pass";
            state1.StartValue = 76D;
            state2.EndValue = 25D;
            state2.FillColor = System.Drawing.Color.DarkOliveGreen;
            state2.FillGradientEndColor = System.Drawing.Color.DarkOliveGreen;
            state2.Name = "Neutral";
            state2.StartValue = 0D;
            state3.EndValue = 75D;
            state3.Name = "Fail";
            state3.StartValue = 50D;
            state4.EndValue = 49D;
            state4.FillColor = System.Drawing.Color.Yellow;
            state4.FillGradientEndColor = System.Drawing.Color.Goldenrod;
            state4.Name = "Testing";
            state4.StartValue = 26D;
            stateIndicator1.States.Add(state1);
            stateIndicator1.States.Add(state2);
            stateIndicator1.States.Add(state3);
            stateIndicator1.States.Add(state4);
            stateIndicator1.Style = Dundas.Gauges.WinControl.StateIndicatorStyle.RoundedRectangularLed;
            stateIndicator2.Location.X = 77F;
            stateIndicator2.Location.Y = 59F;
            stateIndicator2.Name = "StateIndicator_Erase";
            stateIndicator2.Parent = "LinearGauges.Download";
            stateIndicator2.Size.Height = 23F;
            stateIndicator2.Size.Width = 16F;
            state5.FillColor = System.Drawing.Color.LawnGreen;
            state5.FillGradientEndColor = System.Drawing.Color.DarkOliveGreen;
            state5.Name = "Pass";
            state5.StartValue = 76D;
            state6.EndValue = 25D;
            state6.FillColor = System.Drawing.Color.DarkOliveGreen;
            state6.FillGradientEndColor = System.Drawing.Color.DarkOliveGreen;
            state6.Name = "Neutral";
            state6.StartValue = 0D;
            state7.EndValue = 75D;
            state7.Name = "Fail";
            state7.StartValue = 50D;
            state8.EndValue = 49D;
            state8.FillColor = System.Drawing.Color.Yellow;
            state8.FillGradientEndColor = System.Drawing.Color.Goldenrod;
            state8.Name = "Testing";
            state8.StartValue = 26D;
            stateIndicator2.States.Add(state5);
            stateIndicator2.States.Add(state6);
            stateIndicator2.States.Add(state7);
            stateIndicator2.States.Add(state8);
            stateIndicator2.Style = Dundas.Gauges.WinControl.StateIndicatorStyle.RoundedRectangularLed;
            stateIndicator3.Location.X = 77F;
            stateIndicator3.Location.Y = 59F;
            stateIndicator3.Name = "StateIndicator_Download";
            stateIndicator3.Parent = "LinearGauges.Read";
            stateIndicator3.Size.Height = 23F;
            stateIndicator3.Size.Width = 16F;
            state9.FillColor = System.Drawing.Color.LawnGreen;
            state9.FillGradientEndColor = System.Drawing.Color.DarkOliveGreen;
            state9.Name = "Pass";
            state9.StartValue = 76D;
            state10.EndValue = 25D;
            state10.FillColor = System.Drawing.Color.DarkOliveGreen;
            state10.FillGradientEndColor = System.Drawing.Color.DarkOliveGreen;
            state10.Name = "Neutral";
            state10.StartValue = 0D;
            state11.EndValue = 75D;
            state11.Name = "Fail";
            state11.StartValue = 50D;
            state12.EndValue = 49D;
            state12.FillColor = System.Drawing.Color.Yellow;
            state12.FillGradientEndColor = System.Drawing.Color.Goldenrod;
            state12.Name = "Testing";
            state12.StartValue = 26D;
            stateIndicator3.States.Add(state9);
            stateIndicator3.States.Add(state10);
            stateIndicator3.States.Add(state11);
            stateIndicator3.States.Add(state12);
            stateIndicator3.Style = Dundas.Gauges.WinControl.StateIndicatorStyle.RoundedRectangularLed;
            stateIndicator4.Location.X = 77F;
            stateIndicator4.Location.Y = 59F;
            stateIndicator4.Name = "StateIndicator_Verify";
            stateIndicator4.Parent = "LinearGauges.Verify";
            stateIndicator4.Size.Height = 23F;
            stateIndicator4.Size.Width = 16F;
            state13.FillColor = System.Drawing.Color.LawnGreen;
            state13.FillGradientEndColor = System.Drawing.Color.DarkOliveGreen;
            state13.Name = "Pass";
            state13.StartValue = 76D;
            state14.EndValue = 25D;
            state14.FillColor = System.Drawing.Color.DarkOliveGreen;
            state14.FillGradientEndColor = System.Drawing.Color.DarkOliveGreen;
            state14.Name = "Neutral";
            state14.StartValue = 0D;
            state15.EndValue = 75D;
            state15.Name = "Fail";
            state15.StartValue = 50D;
            state16.EndValue = 49D;
            state16.FillColor = System.Drawing.Color.Yellow;
            state16.FillGradientEndColor = System.Drawing.Color.Goldenrod;
            state16.Name = "Testing";
            state16.StartValue = 26D;
            stateIndicator4.States.Add(state13);
            stateIndicator4.States.Add(state14);
            stateIndicator4.States.Add(state15);
            stateIndicator4.States.Add(state16);
            stateIndicator4.Style = Dundas.Gauges.WinControl.StateIndicatorStyle.RoundedRectangularLed;
            this.gaugeContainer1.StateIndicators.Add(stateIndicator1);
            this.gaugeContainer1.StateIndicators.Add(stateIndicator2);
            this.gaugeContainer1.StateIndicators.Add(stateIndicator3);
            this.gaugeContainer1.StateIndicators.Add(stateIndicator4);
            this.gaugeContainer1.TabIndex = 6;
            inputValue1.Name = "Default";
            this.gaugeContainer1.Values.Add(inputValue1);
            // 
            // label_Status
            // 
            this.label_Status.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.label_Status.Location = new System.Drawing.Point(9, 413);
            this.label_Status.Name = "label_Status";
            this.label_Status.Size = new System.Drawing.Size(388, 60);
            this.label_Status.TabIndex = 7;
            this.label_Status.Text = "            ";
            // 
            // button_Download
            // 
            this.button_Download.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.button_Download.Location = new System.Drawing.Point(403, 413);
            this.button_Download.Name = "button_Download";
            this.button_Download.Size = new System.Drawing.Size(113, 28);
            this.button_Download.TabIndex = 8;
            this.button_Download.Text = "Download Firmware";
            this.button_Download.UseVisualStyleBackColor = true;
            this.button_Download.Click += new System.EventHandler(this.button_Download_Click);
            // 
            // label_Filename
            // 
            this.label_Filename.AutoSize = true;
            this.label_Filename.Location = new System.Drawing.Point(41, 387);
            this.label_Filename.Name = "label_Filename";
            this.label_Filename.Size = new System.Drawing.Size(25, 13);
            this.label_Filename.TabIndex = 9;
            this.label_Filename.Text = "      ";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(9, 387);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(26, 13);
            this.label1.TabIndex = 10;
            this.label1.Text = "File:";
            // 
            // button_Find
            // 
            this.button_Find.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.button_Find.Location = new System.Drawing.Point(403, 445);
            this.button_Find.Name = "button_Find";
            this.button_Find.Size = new System.Drawing.Size(113, 28);
            this.button_Find.TabIndex = 11;
            this.button_Find.Text = "Find AR1100";
            this.button_Find.UseVisualStyleBackColor = true;
            this.button_Find.Click += new System.EventHandler(this.button_Find_Click);
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.LightSteelBlue;
            this.ClientSize = new System.Drawing.Size(528, 478);
            this.Controls.Add(this.button_Find);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.label_Filename);
            this.Controls.Add(this.button_Download);
            this.Controls.Add(this.label_Status);
            this.Controls.Add(this.gaugeContainer1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.Name = "Form1";
            this.ShowIcon = false;
            this.Text = "AR1100 Firmware Download Utility";
            this.Load += new System.EventHandler(this.Form1_Load);
            ((System.ComponentModel.ISupportInitialize)(this.gaugeContainer1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
		#endregion

        private void Form1_Load(object sender, System.EventArgs e)
        {
            // The IO events are static, so these handlers may run on any thread IO raises them
            // from. Each handler therefore reaches controls only through the delegate fields,
            // whose targets marshal themselves.
            IO.StatusMsgAvailable += new IO.StatusMsg(Display_Status_Msg);
            IO.ErrorMsgAvailable += new IO.ErrorMsg(Display_Error_Msg);
            IO.FileStatusAvailable += new IO.FileStatus(update_gauge);
            IO.DownloadStatusAvailable += new IO.DownloadStatus(IO_DownloadStatusAvailable);

            // The delegates must be bound before reset_all_gauges runs below, because it calls
            // through them.
            m_thread_refresh_gauge = new thread_refresh_gauge(refresh_gauge);
            m_thread_initializeDLL = new thread_initializeDLL(initializeDLL);
            m_thread_update_status_label = new thread_update_status_label(update_status_label);
            m_thread_update_filename_label = new thread_update_filename_label(update_filename_label);
            m_thread_change_button_state = new thread_change_button_state(change_enable_states_of_buttons);
            m_thread_set_state = new thread_set_state(set_state);
            m_thread_change_pointer_value = new thread_change_pointer_value(change_pointer_value);

            GaugeColorTheme colorTheme = GaugeColorTheme.PaleGrey;
            //Auto color the gauge container:
            GaugeAutoColor.AutoColor(this.gaugeContainer1, GaugeType.All, colorTheme);
            gaugeContainer1.BackColor = Color.LightSteelBlue;

            gaugeContainer1.CircularGauges["Default"].Pointers["Default"].FillColor = gaugeContainer1.LinearGauges["Download"].Pointers["Default"].FillColor;
            gaugeContainer1.CircularGauges["Default"].Pointers["Default"].FillGradientEndColor = gaugeContainer1.LinearGauges["Download"].Pointers["Default"].FillGradientEndColor;
            gaugeContainer1.CircularGauges["Default"].Pointers["Default"].FillGradientType = gaugeContainer1.LinearGauges["Download"].Pointers["Default"].FillGradientType;
            gaugeContainer1.CircularGauges["Default"].Pointers["Default"].Width = 3;
            // Overrides the designer's maximum of 10. update_gauge sets this pointer to the file
            // index, so the scale covers indexes 0 to 3. For example, after file 2 verifies at 100
            // the pointer sits at 2.
            gaugeContainer1.CircularGauges["Default"].Scales["Default"].Maximum = 3;

            reset_all_gauges();

            // The delegate's BeginInvoke returns at once, so loading can finish. initializeDLL
            // then sees InvokeRequired and marshals itself back, so detection actually runs on the
            // UI thread once it is free.
            m_thread_initializeDLL.BeginInvoke(null, null); 
        }

        private void IO_DownloadStatusAvailable(int p_status_index, string p_filename)
        {
            // Strips the directory, so "C:\fw\A_BOOT.HEX" shows as "A_BOOT.HEX". With no
            // backslash, LastIndexOf gives -1 and the +1 keeps the whole string; a null name
            // throws.
            m_thread_update_filename_label(p_filename.Substring(p_filename.LastIndexOf("\\") + 1));

            switch(p_status_index)
            {
                case (int)IO.DOWNLOAD_STATUS.UPDATE_COMPLETE:
                {
                    // restore_ar1100_to_original_mode acts only for DIGITIZER_MODE and MOUSE_MODE.
                    // Any other non-HID starting mode, ERROR included, passes this test but
                    // changes nothing.
                    if (m_starting_com_mode != IO.COMM_MODE.HID_BOOT_MODE && m_starting_com_mode != IO.COMM_MODE.HID_DOWNLOAD_MODE)
                    {
                        restore_ar1100_to_original_mode();
                    }
                    
                    // Completion and failure both re-enable the buttons. Every other status index
                    // falls to the default branch, which disables them while the update runs.
                    m_thread_change_button_state(true);
                    m_thread_set_state(INDICATOR.FILE, STATE.PASS);
                    break;
                }
                case (int)IO.DOWNLOAD_STATUS.UPDATE_FAILURE:
                {
                    m_thread_change_button_state(true);
                    m_thread_set_state(INDICATOR.FILE, STATE.FAIL);
                    break;
                }
                default: //testing
                {
                    m_thread_change_button_state(false); //disallow other selections
                    m_thread_set_state(INDICATOR.FILE, STATE.TESTING);
                    break;
                }
            }
        }

        /// <summary>
        /// Reverses the switch to HID that initializeDLL makes for a device found in digitizer or
        /// mouse mode.
        /// </summary>
        private void restore_ar1100_to_original_mode()
        {
            switch (m_starting_com_mode)
            {
                case IO.COMM_MODE.DIGITIZER_MODE:
                    {
                        Device.switch_ar1100_to_Digitizer();
                        break;
                    }
                case IO.COMM_MODE.MOUSE_MODE:
                    {
                        Device.switch_ar1100_to_Mouse();
                        break;
                    }
                default:
                    {
                        break;
                    }
            }

        }

        private void initializeDLL() 
        {
            //Before downloading, try to initialize. We need to know if we have an AR1100,
            //what mode we're in, etc. If we can't find an AR1100, alert the user. Also,
            //we need to do this every time we download, b/c the AR1100 may get unplugged
            //and replugged back in.
            if (this.InvokeRequired)
            {
                // Runs the whole method again on the UI thread and returns, so the detection below
                // always executes on the thread that owns the controls.
                Invoke(new thread_initializeDLL(initializeDLL), new object[] { });
                return;
            }

            // determineCommMode's integer is cast to the enum and stored, so later completion
            // handling knows which mode to return to.
            m_starting_com_mode = (IO.COMM_MODE)IO.determineCommMode();

            // Every branch below replaces this text before showing it.
            string s = "AR1100 found, ready for download.  Press 'Download Firmware' and select firmware hex file ending in BOOT.HEX";

            switch (m_starting_com_mode)
            {
                case IO.COMM_MODE.ERROR:
                    {
                        s = "Cannot communicate with AR1100.  Check your connections and press 'Find AR1100'.";
                        // Display_Error_Msg writes the same label as Display_Status_Msg, so errors
                        // look no different on screen.
                        Display_Error_Msg(s);
                        break;
                    }
                case IO.COMM_MODE.HID_BOOT_MODE:
                    {
                        s = "AR1100 found, ready for download.  Press 'Download Firmware' and select firmware hex file ending in BOOT.HEX";
                        Display_Status_Msg(s);
                        break;
                    }
                case IO.COMM_MODE.HID_DOWNLOAD_MODE:
                    {
                        s = "AR1100 found, ready for download.  Press 'Download Firmware' and select firmware hex file ending in BOOT.HEX";
                        Display_Status_Msg(s);
                        break;
                    }
                // Digitizer, mouse and any mode not listed above all take the switch-to-HID path.
                case IO.COMM_MODE.DIGITIZER_MODE:
                case IO.COMM_MODE.MOUSE_MODE:
                default:
                    {
                        s = "Initializing AR1100, please wait . . .";
                        Display_Status_Msg(s);
                        // Lets the label repaint before the blocking switch call and the wait that
                        // follows.
                        Application.DoEvents();
                        if (Device.switch_ar1100_to_HID())
                        {
                            // After a successful switch the method waits 10 seconds before
                            // reporting ready. Because this runs on the UI thread, the form does
                            // not respond during the wait.
                            System.Threading.Thread.Sleep(10000);
                            s = "AR1100 found, ready for download.  Press 'Download Firmware' and select firmware hex file ending in BOOT.HEX";
                        }
                        else
                        {
                            s = "Cannot communicate with AR1100.  Check your connections and press 'Find AR1100'.";
                        }
                        Display_Status_Msg(s);
                        break;
                    }
            }
        }

        /// <summary>
        /// Repeats initializeDLL's detection without the InvokeRequired check, the DoEvents call or
        /// the 10-second wait. It also never writes m_starting_com_mode, so the mode kept for
        /// restoring is the one from load or the last Find.
        /// </summary>
        private void re_initializeDLL()
        {
            //Before downloading, try to initialize. We need to know if we have an AR1100,
            //what mode we're in, etc. If we can't find an AR1100, alert the user. Also,
            //we need to do this every time we download, b/c the AR1100 may get unplugged
            //and replugged back in.
            IO.COMM_MODE current_COMM_MODE = (IO.COMM_MODE)IO.determineCommMode();

            string s = "AR1100 found, ready for download.  Press 'Download Firmware' and select firmware hex file ending in BOOT.HEX";

            switch (current_COMM_MODE)
            {
                case IO.COMM_MODE.ERROR:
                    {
                        s = "Cannot communicate with AR1100.  Check your connections and press 'Find AR1100'.";
                        Display_Error_Msg(s);
                        break;
                    }
                case IO.COMM_MODE.HID_BOOT_MODE:
                    {
                        s = "AR1100 found, ready for download.  Press 'Download Firmware' and select firmware hex file ending in BOOT.HEX";
                        Display_Status_Msg(s);
                        break;
                    }
                case IO.COMM_MODE.HID_DOWNLOAD_MODE:
                    {
                        s = "AR1100 found, ready for download.  Press 'Download Firmware' and select firmware hex file ending in BOOT.HEX";
                        Display_Status_Msg(s);
                        break;
                    }
                case IO.COMM_MODE.DIGITIZER_MODE:
                case IO.COMM_MODE.MOUSE_MODE:
                default:
                    {
                        s = "Initializing AR100, please wait";
                        Display_Status_Msg(s);
                        if (Device.switch_ar1100_to_HID())
                        {
                            s = "AR1100 found, ready for download.  Press 'Download Firmware' and select firmware hex file ending in BOOT.HEX";
                        }
                        else
                        {
                            s = "Cannot communicate with AR1100.  Check your connections and press 'Find AR1100'.";
                        }
                        Display_Status_Msg(s);
                        break;
                    }
            }
        }

        /// <summary>
        /// Any name other than the three linear gauge names, "Default" included, moves the circular
        /// file pointer instead.
        /// </summary>
        private void change_pointer_value(string p_gauge_name, double p_value)
        {
            if (this.InvokeRequired)
            {
                Invoke(new thread_change_pointer_value(change_pointer_value), new object[] { p_gauge_name, p_value });
                return;
            }

            if (p_gauge_name == "Read" || p_gauge_name == "Verify" || p_gauge_name == "Download")
            {
                gaugeContainer1.LinearGauges[p_gauge_name].Pointers["Default"].Value = p_value;
            }
            else
            {
                gaugeContainer1.CircularGauges["Default"].Pointers["Default"].Value = p_value;
            }
        }

        /// <summary>
        /// Forces the container to repaint after a batch of pointer and colour changes.
        /// </summary>
        private void refresh_gauge()
        {
            if (this.InvokeRequired)
            {
                Invoke(new thread_refresh_gauge(refresh_gauge), new object[] {});
                return;
            }

            gaugeContainer1.Refresh();
        }

        private void Display_Status_Msg(string p_msg)
        {
            m_thread_update_status_label(p_msg);
        }

        private void Display_Error_Msg(string p_msg)
        {
            m_thread_update_status_label(p_msg);
        }

        /// <summary>
        /// Both buttons are always toggled together, so Find is never available while Download is
        /// locked, and the reverse.
        /// </summary>
        private void change_enable_states_of_buttons(bool p_enable)
        {
            if (this.InvokeRequired)
            {
                Invoke(new thread_change_button_state(change_enable_states_of_buttons), new object[] { p_enable });
                return;
            }
            button_Download.Enabled = p_enable;
            button_Find.Enabled = p_enable;
        }

        private void update_status_label(string p_text)
        {
            if (this.InvokeRequired)
            {
                Invoke(new thread_update_status_label(update_status_label), new object[] { p_text });
                return;
            }

            label_Status.Text = p_text;
        }

        private void update_filename_label(string p_text)
        {
            if (this.InvokeRequired)
            {
                Invoke(new thread_update_filename_label(update_filename_label), new object[] { p_text });
                return;
            }

            label_Filename.Text = p_text;
        }

        /// <summary>
        /// Returns every indicator to neutral and every pointer to 0, resets the file index, then
        /// repaints. Both load and each new download call it before work starts.
        /// </summary>
        private void reset_all_gauges()
        {
            m_thread_set_state(INDICATOR.DOWNLOAD, STATE.NEUTRAL);
            m_thread_set_state(INDICATOR.READ, STATE.NEUTRAL);
            m_thread_set_state(INDICATOR.VERIFY, STATE.NEUTRAL);
            m_thread_set_state(INDICATOR.FILE, STATE.NEUTRAL);
            m_thread_change_pointer_value("Read", 0);
            m_thread_change_pointer_value("Download", 0);
            m_thread_change_pointer_value("Verify", 0);
            m_thread_change_pointer_value("Default", 0);
            m_last_file_index = 0;
            m_thread_refresh_gauge();
        }

        /// <summary>
        /// p_file is a file index, p_state is an IO.DOWNLOAD_SECTION value cast to int, and p_value
        /// is a progress figure that the checks below compare against 100.
        /// </summary>
        private void update_gauge(int p_file, int p_state, double p_value)
        {
            // The circular pointer advances only when the verify section reports exactly 100. For
            // example, file 1, VERIFY, 100 moves it to 1; 99.9 leaves it where it was.
            if (p_value == 100 && p_state == (int)IO.DOWNLOAD_SECTION.VERIFY)
            {
                m_thread_change_pointer_value("Default", p_file);
            }

            // A new file index clears the three bars and marks DOWNLOAD as testing. The index
            // starts at 0, so a first report for file 0 skips this block and relies on the earlier
            // reset_all_gauges.
            if (p_file != m_last_file_index)
            {
                m_thread_set_state(INDICATOR.DOWNLOAD, STATE.TESTING);
                m_thread_set_state(INDICATOR.READ, STATE.NEUTRAL);
                m_thread_set_state(INDICATOR.VERIFY, STATE.NEUTRAL);
                m_thread_change_pointer_value("Read", 0);
                m_thread_change_pointer_value("Download", 0);
                m_thread_change_pointer_value("Verify", 0);
                m_last_file_index = p_file;
            }

            // Only the ERASE_WRITE section drives the Download bar. Every other section drives
            // Read and Verify together with the same value and marks DOWNLOAD as passed. For
            // example, a READ report of 40 puts both bars at 40 with yellow indicators, and 100
            // turns both green.
            if (p_state == (int)IO.DOWNLOAD_SECTION.ERASE_WRITE)
            {
                m_thread_change_pointer_value("Download", p_value);
            }
            else //Read/Verify
            {
                m_thread_change_pointer_value("Read", p_value);
                m_thread_change_pointer_value("Verify", p_value);
                m_thread_set_state(INDICATOR.DOWNLOAD, STATE.PASS);
                if (p_value == 100)
                {
                    m_thread_set_state(INDICATOR.READ, STATE.PASS);
                    m_thread_set_state(INDICATOR.VERIFY, STATE.PASS);
                }
                else
                {
                    m_thread_set_state(INDICATOR.READ, STATE.TESTING);
                    m_thread_set_state(INDICATOR.VERIFY, STATE.TESTING);
                }
            }
            m_thread_refresh_gauge();
        }

        /// <summary>
        /// Sets fill colours directly rather than an indicator value. The colours mirror the
        /// designer states, except FAIL, which uses red; a STATE value outside the four cases
        /// changes nothing.
        /// </summary>
        private void set_state(INDICATOR p_ind, STATE p_state)
        {
            if (this.InvokeRequired)
            {
                Invoke(new thread_set_state(set_state), new object[] {p_ind, p_state});
                return;
            }

            switch (p_state)
            {
                case STATE.NEUTRAL:
                        {
                            this.gaugeContainer1.StateIndicators[(int)p_ind].FillColor = Color.DarkOliveGreen;
                            this.gaugeContainer1.StateIndicators[(int)p_ind].FillGradientEndColor = Color.DarkOliveGreen;
                            break;
                        }
                case STATE.TESTING:
                        {
                            this.gaugeContainer1.StateIndicators[(int)p_ind].FillColor = Color.Yellow;
                            this.gaugeContainer1.StateIndicators[(int)p_ind].FillGradientEndColor = Color.Goldenrod;
                            break;
                        }
                case STATE.PASS:
                        {
                            this.gaugeContainer1.StateIndicators[(int)p_ind].FillColor = Color.LawnGreen;
                            this.gaugeContainer1.StateIndicators[(int)p_ind].FillGradientEndColor = Color.DarkOliveGreen;
                            break;
                        }
                case STATE.FAIL: //error
                        {
                            this.gaugeContainer1.StateIndicators[(int)p_ind].FillColor = Color.Red;
                            this.gaugeContainer1.StateIndicators[(int)p_ind].FillGradientEndColor = Color.DarkRed;
                            break;
                        }
            }
        }

        private void button_Download_Click(object sender, System.EventArgs e)
        {
            OpenFileDialog dialog = new OpenFileDialog();

            dialog.Filter = "Hex File (*.hex)|*.hex";
            dialog.Title = "Load Boot Hex File";
            dialog.RestoreDirectory = true;
            // The dialog result is ignored. A cancelled dialog leaves FileName empty, so the
            // branch below is skipped.
            dialog.ShowDialog();
            if (dialog.FileName != "")
            {
                m_file_name = dialog.FileName;
                label_Filename.Text = dialog.FileName.Substring(dialog.FileName.LastIndexOf("\\")+1);
                label_Status.Text = "Downloading";
                reset_all_gauges();
                // re_initializeDLL only updates the status label; the Bootloader call below
                // follows whatever mode it found.
                re_initializeDLL();
                Bootloader.Load_AR1100_Firmware(m_file_name, 10);
                m_thread_set_state(INDICATOR.FILE, STATE.TESTING);
            }
            // Runs on both paths, so the dialog is released whether or not a file was chosen.
            dialog.Dispose();
        }

        /// <summary>
        /// initializeDLL runs directly on the UI thread here, so the wait cursor stays up for the
        /// whole detection, including any 10-second wait. It also refreshes m_starting_com_mode.
        /// </summary>
        private void button_Find_Click(object sender, System.EventArgs e)
        {
            this.Cursor = Cursors.WaitCursor;
            initializeDLL();
            this.Cursor = Cursors.Default;
        }
	}
}
