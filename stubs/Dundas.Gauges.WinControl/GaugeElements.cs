// Stand-in for the gauge control library: the gauge parts, with the members that Form1 and
// GaugeAutoColor use and the colour properties that GaugeAutoColor's templates set.
using System.Collections.Generic;
using System.Drawing;

namespace Dundas.Gauges.WinControl
{
    public enum BackFrameShape { Rectangular, RoundedRectangular }
    public enum BackFrameStyle { None, Edged }
    public enum CircularPointerType { Bar }
    public enum LinearPointerType { Bar }
    public enum Placement { Outside }
    public enum StateIndicatorStyle { RoundedRectangularLed }
    public enum GradientType { None, TopBottom }

    /// <summary>
    /// Position in percent of the container or of the parent gauge.
    /// </summary>
    public class GaugeLocation
    {
        public float X { get; set; }
        public float Y { get; set; }
    }

    public class GaugeSize
    {
        public float Width { get; set; }
        public float Height { get; set; }
    }

    public class NamedElement
    {
        public string Name { get; set; } = "";
    }

    public class NamedCollection<T> : List<T> where T : NamedElement
    {
        public T this[string p_name] => Find(e => e.Name == p_name);
    }

    public class BackFrame
    {
        public BackFrameShape Shape { get; set; } = BackFrameShape.Rectangular;
        public BackFrameStyle Style { get; set; } = BackFrameStyle.Edged;
        public float FrameWidth { get; set; } = 8F;
        public Color FrameColor { get; set; } = Color.Gainsboro;
        public Color FrameGradientEndColor { get; set; } = Color.Gray;
        public Color BackColor { get; set; } = Color.Silver;
    }

    public class Gauge : NamedElement
    {
        public BackFrame BackFrame { get; } = new BackFrame();
        public GaugeLocation Location { get; } = new GaugeLocation();
        public GaugeSize Size { get; } = new GaugeSize { Width = 100F, Height = 100F };
    }

    public class CircularGauge : Gauge
    {
        public GaugeLocation PivotPoint { get; } = new GaugeLocation { X = 50F, Y = 50F };
        public NamedCollection<CircularPointer> Pointers { get; } = new NamedCollection<CircularPointer>();
        public NamedCollection<CircularScale> Scales { get; } = new NamedCollection<CircularScale>();
    }

    public class LinearGauge : Gauge
    {
        public NamedCollection<LinearPointer> Pointers { get; } = new NamedCollection<LinearPointer>();
        public NamedCollection<LinearScale> Scales { get; } = new NamedCollection<LinearScale>();
    }

    public class Pointer : NamedElement
    {
        public double Value { get; set; }
        public bool DampeningEnabled { get; set; }
        // percent of the gauge
        public float Width { get; set; } = 15F;
        public Color BorderColor { get; set; } = Color.Gray;
        public Color FillColor { get; set; } = Color.White;
        public Color FillGradientEndColor { get; set; } = Color.Red;
        public GradientType FillGradientType { get; set; } = GradientType.TopBottom;
    }

    public class CircularPointer : Pointer
    {
        public CircularPointerType Type { get; set; }
        public Color CapFillColor { get; set; } = Color.Gainsboro;
        public Color CapFillGradientEndColor { get; set; } = Color.DimGray;
    }

    public class LinearPointer : Pointer
    {
        public double DampeningSweepTime { get; set; }
        public Placement Placement { get; set; }
        public LinearPointerType Type { get; set; }
        public Color ThermometerBackColor { get; set; }
        public Color ThermometerBackGradientEndColor { get; set; }
    }

    public class TickMark
    {
        public bool Visible { get; set; } = true;
        public float Length { get; set; } = 10F;
        public float Width { get; set; } = 1F;
        // 0: a tenth of the scale
        public double Interval { get; set; }
        public Color BorderColor { get; set; } = Color.Gray;
        public Color FillColor { get; set; } = Color.Black;
    }

    public class LabelStyle
    {
        public float DistanceFromScale { get; set; } = 2F;
        public Font Font { get; set; }
    }

    public class Scale : NamedElement
    {
        public double Minimum { get; set; } = 0;
        public double Maximum { get; set; } = 100;
        // percent of the gauge
        public float Width { get; set; } = 5F;
        public bool TickMarksOnTop { get; set; }
        public TickMark MajorTickMark { get; } = new TickMark();
        public TickMark MinorTickMark { get; } = new TickMark { Length = 5F };
        public LabelStyle LabelStyle { get; } = new LabelStyle();
        public Color BorderColor { get; set; } = Color.Gray;
        public Color FillColor { get; set; } = Color.Gainsboro;
        public Color FillGradientEndColor { get; set; } = Color.Gray;

        /// <summary>
        /// Where p_value lies on the scale, from 0 at Minimum to 1 at Maximum.
        /// </summary>
        internal float fraction(double p_value)
        {
            double f = (p_value - Minimum) / (Maximum - Minimum);
            return (float)System.Math.Max(0, System.Math.Min(1, f));
        }
    }

    public class CircularScale : Scale
    {
        // percent of the gauge
        public float Radius { get; set; } = 37F;
        // degrees clockwise from the bottom
        public float StartAngle { get; set; } = 20F;
        public float SweepAngle { get; set; } = 320F;
    }

    public class LinearScale : Scale
    {
        // percent of the gauge's height
        public float Position { get; set; } = 50F;
    }

    public class GaugeLabel : NamedElement
    {
        public string Text { get; set; } = "";
        // "CircularGauges.Name" or "LinearGauges.Name"; empty for the container
        public string Parent { get; set; } = "";
        public GaugeLocation Location { get; } = new GaugeLocation();
        public GaugeSize Size { get; } = new GaugeSize();
        public Color BackColor { get; set; }
        public Color BackGradientEndColor { get; set; }
    }

    public class State : NamedElement
    {
        public double StartValue { get; set; }
        public double EndValue { get; set; } = 100;
        public Color FillColor { get; set; } = Color.Red;
        public Color FillGradientEndColor { get; set; } = Color.DarkRed;
    }

    public class StateIndicator : NamedElement
    {
        public string Parent { get; set; } = "";
        public GaugeLocation Location { get; } = new GaugeLocation();
        public GaugeSize Size { get; } = new GaugeSize();
        public StateIndicatorStyle Style { get; set; }
        public NamedCollection<State> States { get; } = new NamedCollection<State>();
        public Color FillColor { get; set; } = Color.DarkOliveGreen;
        public Color FillGradientEndColor { get; set; } = Color.DarkOliveGreen;
    }

    public class InputValue : NamedElement
    {
    }
}
