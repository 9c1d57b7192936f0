/*
 * Applies one of five fixed color schemes to a Dundas gauge container by loading a stored XML
 * template through the container's serializer. AutoColor picks one of fifteen constant templates
 * from the theme and gauge-type pair. It switches the serializer into template mode, narrows its
 * serializable content to a list of color properties, hands the chosen string to LoadTemplate,
 * then puts both serializer settings back. LoadTemplate turns the string into a stream positioned
 * at its start and passes it to Serializer.Load. TemplateMode and SerializableContent are state
 * held by the container's serializer, so AutoColor changes them before the load and restores them
 * after it.
 */
using System;
using System.IO;
using Dundas.Gauges;

namespace Dundas.Gauges.Utilities
{
    /// <summary>
    /// Defines the gauage colors for different gauge types
    /// </summary>
    public enum GaugeType
    {
        /// <summary>
        /// Circular gauge
        /// </summary>
        Circular,

        /// <summary>
        /// Linear gauga
        /// </summary>
        Linear,

        /// <summary>
        /// Both circular and linear
        /// </summary>
        All
    };

    /// <summary>
    /// Defines the different color schemes available for the gauges
    /// </summary>
    public enum GaugeColorTheme
    {
        /// <summary>
        /// Light and color blue theme
        /// </summary>
        PaleBlue,

        /// <summary>
        /// Black and blue theme
        /// </summary>
        Midnight,

        /// <summary>
        /// Black and grey theme
        /// </summary>
        SimpleBlack,

        /// <summary>
        /// Blue and grey theme
        /// </summary>
        PaleGrey,

        /// <summary>
        /// White, yellow and blue theme
        /// </summary>
        ElectricBlue
    }

    /// <summary>
    /// Provides a auto color method for gauge container
    /// </summary>
    public static class GaugeAutoColor
    {
        #region Predefined Templates

        /// <summary>
        /// Circular-only template for the PaleBlue theme, chosen by AutoColor for
        /// GaugeType.Circular. It sets circular scale and range fills and borders to Transparent,
        /// colors the major and minor tick marks, gives circular pointers a cap fill gradient and a
        /// border color, and sets the back frame's frame and back gradient colors. Each color value
        /// is either a named color such as Transparent or a comma-separated list of numeric
        /// components, in the form the serializer reads.
        /// </summary>
        private const string lightBlueTemplateCircular = @"<GaugeCore><CircularGauges><CircularGauge _Template_=""All""><Scales><CircularScale BorderColor=""Transparent"" FillColor=""Transparent"" FillGradientEndColor=""Transparent"" _Template_=""All""><MajorTickMark BorderColor=""Transparent"" FillColor=""128, 26, 59, 105"" _Template_=""All"" /><MinorTickMark BorderColor=""Transparent"" FillColor=""64, 26, 59, 105"" _Template_=""All"" /></CircularScale></Scales><Ranges><CircularRange BorderColor=""Transparent"" FillColor=""Transparent"" _Template_=""All"" /></Ranges><Pointers><CircularPointer CapFillColor=""241, 244, 249"" CapFillGradientEndColor=""177, 203, 234"" BorderColor=""64, 0, 0, 0"" _Template_=""All"" /></Pointers><BackFrame FrameColor=""241, 244, 249"" FrameGradientEndColor=""26, 59, 105"" BackColor=""234, 239, 245"" BackGradientEndColor=""151, 171, 200"" _Template_=""All"" /></CircularGauge></CircularGauges></GaugeCore>";
        /// <summary>
        /// Linear-only template for PaleBlue, chosen for GaugeType.Linear. Unlike the circular
        /// template it gives the linear scale a border and a fill, sets a fill gradient on the
        /// linear pointer, and also carries BorderWidth on minor tick marks and an empty
        /// ThermometerBackGradientEndColor on the pointer. BorderWidth and
        /// ThermometerBackGradientEndColor are not among the property names AutoColor puts in
        /// SerializableContent.
        /// </summary>
        private const string lightBlueTemplateLinear = @"<GaugeCore><LinearGauges><LinearGauge _Template_=""All""><Scales><LinearScale BorderColor=""32, 26, 59, 105"" FillColor=""220, 255, 255, 255"" FillGradientEndColor=""Transparent"" _Template_=""All""><MajorTickMark FillColor=""180, 26, 59, 105"" _Template_=""All"" /><MinorTickMark BorderWidth=""0"" FillColor=""64, 26, 59, 105"" _Template_=""All"" /></LinearScale></Scales><Ranges><LinearRange FillColor=""Transparent"" _Template_=""All"" /></Ranges><Pointers><LinearPointer ThermometerBackGradientEndColor="""" BorderColor=""Transparent"" FillColor=""220, 255, 255, 255"" FillGradientEndColor=""220, 255, 0, 0"" _Template_=""All"" /></Pointers><BackFrame FrameColor=""241, 244, 249"" FrameGradientEndColor=""26, 59, 105"" BackColor=""234, 239, 245"" BackGradientEndColor=""151, 171, 200"" _Template_=""All"" /></LinearGauge></LinearGauges></GaugeCore>";
        /// <summary>
        /// Combined PaleBlue template for GaugeType.All. Its CircularGauges section matches
        /// lightBlueTemplateCircular and its LinearGauges section matches lightBlueTemplateLinear,
        /// both under one GaugeCore root, so a container holding both kinds of gauge is recolored
        /// by a single Load call. Each of the five themes has an All template built this way, so a
        /// change to either single-type template must be repeated in the matching All string to
        /// keep the three in step.
        /// </summary>
        private const string lightBlueTemplateAll = @"<GaugeCore><CircularGauges><CircularGauge _Template_=""All""><Scales><CircularScale BorderColor=""Transparent"" FillColor=""Transparent"" FillGradientEndColor=""Transparent"" _Template_=""All""><MajorTickMark BorderColor=""Transparent"" FillColor=""128, 26, 59, 105"" _Template_=""All"" /><MinorTickMark BorderColor=""Transparent"" FillColor=""64, 26, 59, 105"" _Template_=""All"" /></CircularScale></Scales><Ranges><CircularRange BorderColor=""Transparent"" FillColor=""Transparent"" _Template_=""All"" /></Ranges><Pointers><CircularPointer CapFillColor=""241, 244, 249"" CapFillGradientEndColor=""177, 203, 234"" BorderColor=""64, 0, 0, 0"" _Template_=""All"" /></Pointers><BackFrame FrameColor=""241, 244, 249"" FrameGradientEndColor=""26, 59, 105"" BackColor=""234, 239, 245"" BackGradientEndColor=""151, 171, 200"" _Template_=""All"" /></CircularGauge></CircularGauges><LinearGauges><LinearGauge _Template_=""All""><Scales><LinearScale BorderColor=""32, 26, 59, 105"" FillColor=""220, 255, 255, 255"" FillGradientEndColor=""Transparent"" _Template_=""All""><MajorTickMark FillColor=""180, 26, 59, 105"" _Template_=""All"" /><MinorTickMark BorderWidth=""0"" FillColor=""64, 26, 59, 105"" _Template_=""All"" /></LinearScale></Scales><Ranges><LinearRange FillColor=""Transparent"" _Template_=""All"" /></Ranges><Pointers><LinearPointer ThermometerBackGradientEndColor="""" BorderColor=""Transparent"" FillColor=""220, 255, 255, 255"" FillGradientEndColor=""220, 255, 0, 0"" _Template_=""All"" /></Pointers><BackFrame FrameColor=""241, 244, 249"" FrameGradientEndColor=""26, 59, 105"" BackColor=""234, 239, 245"" BackGradientEndColor=""151, 171, 200"" _Template_=""All"" /></LinearGauge></LinearGauges></GaugeCore>";

        /// <summary>
        /// Circular template that AutoColor loads for the Midnight theme. Compared with the
        /// PaleBlue set it adds a LabelStyle TextColor for scale labels, gives major tick marks a
        /// border color, sets a pointer FillGradientEndColor, and uses named colors (DimGray,
        /// Black, Gray) for the back frame and pointer cap.
        /// </summary>
        private const string blackBlueTemplateCircular = @"<GaugeCore><CircularGauges><CircularGauge _Template_=""All""><Scales><CircularScale BorderColor=""Transparent"" FillColor=""Transparent"" FillGradientEndColor=""Transparent"" _Template_=""All""><LabelStyle TextColor=""208, 229, 255"" _Template_=""All"" /><MajorTickMark BorderColor=""252, 180, 65"" FillColor=""255, 128, 0"" _Template_=""All"" /><MinorTickMark BorderColor=""Transparent"" FillColor=""65, 140, 240"" _Template_=""All"" /></CircularScale></Scales><Ranges><CircularRange BorderColor=""Transparent"" FillColor=""Transparent"" _Template_=""All"" /></Ranges><Pointers><CircularPointer CapFillColor=""Gray"" BorderColor=""64, 0, 0, 0"" FillGradientEndColor=""65, 140, 240"" _Template_=""All"" /></Pointers><BackFrame FrameColor=""DimGray"" FrameGradientEndColor=""Black"" BackColor=""Black"" BackGradientEndColor=""DimGray"" _Template_=""All"" /></CircularGauge></CircularGauges></GaugeCore>";
        /// <summary>
        /// Linear template for Midnight. Its back frame carries BackGradientType="TopBottom" as
        /// well as colors, and its linear pointer has empty ThermometerBackColor and
        /// ThermometerBackGradientEndColor values alongside its border and fill colors.
        /// </summary>
        private const string blackBlueTemplateLinear = @"<GaugeCore><LinearGauges><LinearGauge _Template_=""All""><Scales><LinearScale BorderColor=""64, 255, 255, 255"" FillColor=""128, 255, 255, 255"" FillGradientEndColor=""Transparent"" _Template_=""All""><LabelStyle TextColor=""208, 229, 255"" _Template_=""All"" /><MajorTickMark BorderColor=""180, 255, 255, 255"" FillColor=""255, 128, 0"" _Template_=""All"" /><MinorTickMark BorderColor=""128, 255, 255, 255"" FillColor=""65, 140, 240"" _Template_=""All"" /></LinearScale></Scales><Ranges><LinearRange FillColor=""Transparent"" _Template_=""All"" /></Ranges><Pointers><LinearPointer ThermometerBackColor="""" ThermometerBackGradientEndColor="""" BorderColor=""180, 0, 0, 0"" FillColor=""220, 255, 255, 255"" FillGradientEndColor=""180, 65, 140, 240"" _Template_=""All"" /></Pointers><BackFrame FrameColor=""DimGray"" FrameGradientEndColor=""Silver"" BackColor=""Black"" BackGradientType=""TopBottom"" BackGradientEndColor=""DimGray"" _Template_=""All"" /></LinearGauge></LinearGauges></GaugeCore>";
        /// <summary>
        /// Combined Midnight template for GaugeType.All: the circular section of
        /// blackBlueTemplateCircular followed by the linear section of blackBlueTemplateLinear in
        /// one GaugeCore root.
        /// </summary>
        private const string blackBlueTemplateAll = @"<GaugeCore><CircularGauges><CircularGauge _Template_=""All""><Scales><CircularScale BorderColor=""Transparent"" FillColor=""Transparent"" FillGradientEndColor=""Transparent"" _Template_=""All""><LabelStyle TextColor=""208, 229, 255"" _Template_=""All"" /><MajorTickMark BorderColor=""252, 180, 65"" FillColor=""255, 128, 0"" _Template_=""All"" /><MinorTickMark BorderColor=""Transparent"" FillColor=""65, 140, 240"" _Template_=""All"" /></CircularScale></Scales><Ranges><CircularRange BorderColor=""Transparent"" FillColor=""Transparent"" _Template_=""All"" /></Ranges><Pointers><CircularPointer CapFillColor=""Gray"" BorderColor=""64, 0, 0, 0"" FillGradientEndColor=""65, 140, 240"" _Template_=""All"" /></Pointers><BackFrame FrameColor=""DimGray"" FrameGradientEndColor=""Black"" BackColor=""Black"" BackGradientEndColor=""DimGray"" _Template_=""All"" /></CircularGauge></CircularGauges><LinearGauges><LinearGauge _Template_=""All""><Scales><LinearScale BorderColor=""64, 255, 255, 255"" FillColor=""128, 255, 255, 255"" FillGradientEndColor=""Transparent"" _Template_=""All""><LabelStyle TextColor=""208, 229, 255"" _Template_=""All"" /><MajorTickMark BorderColor=""180, 255, 255, 255"" FillColor=""255, 128, 0"" _Template_=""All"" /><MinorTickMark BorderColor=""128, 255, 255, 255"" FillColor=""65, 140, 240"" _Template_=""All"" /></LinearScale></Scales><Ranges><LinearRange FillColor=""Transparent"" _Template_=""All"" /></Ranges><Pointers><LinearPointer ThermometerBackColor="""" ThermometerBackGradientEndColor="""" BorderColor=""180, 0, 0, 0"" FillColor=""220, 255, 255, 255"" FillGradientEndColor=""180, 65, 140, 240"" _Template_=""All"" /></Pointers><BackFrame FrameColor=""DimGray"" FrameGradientEndColor=""Silver"" BackColor=""Black"" BackGradientType=""TopBottom"" BackGradientEndColor=""DimGray"" _Template_=""All"" /></LinearGauge></LinearGauges></GaugeCore>";

        /// <summary>
        /// Circular template for the SimpleBlack theme. Unlike the PaleBlue and Midnight circular
        /// templates, the circular scale gets a real fill and fill gradient instead of Transparent,
        /// labels are set to White, and the back frame runs between DimGray, Black and DarkGray.
        /// </summary>
        private const string blackGreyTemplateCircular = @"<GaugeCore><CircularGauges><CircularGauge _Template_=""All""><Scales><CircularScale BorderColor=""Transparent"" FillColor=""80, 255, 255, 255"" FillGradientEndColor=""220, 255, 255, 255"" _Template_=""All""><LabelStyle TextColor=""White"" _Template_=""All"" /><MajorTickMark BorderColor=""128, 255, 255, 255"" FillColor=""65, 140, 240"" _Template_=""All"" /><MinorTickMark BorderColor=""Transparent"" FillColor=""128, 255, 255, 255"" _Template_=""All"" /></CircularScale></Scales><Ranges><CircularRange BorderColor=""Transparent"" FillColor=""Transparent"" _Template_=""All"" /></Ranges><Pointers><CircularPointer CapFillColor=""Gray"" BorderColor=""64, 0, 0, 0"" _Template_=""All"" /></Pointers><BackFrame FrameColor=""DimGray"" FrameGradientEndColor=""Black"" BackColor=""DimGray"" BackGradientEndColor=""DarkGray"" _Template_=""All"" /></CircularGauge></CircularGauges></GaugeCore>";
        /// <summary>
        /// Linear template for SimpleBlack; the linear scale gets a fill gradient end color, the
        /// linear pointer has a fill gradient, and the back frame starts from Black instead of
        /// DimGray as in the circular version.
        /// </summary>
        private const string blackGreyTemplateLinear = @"<GaugeCore><LinearGauges><LinearGauge _Template_=""All""><Scales><LinearScale BorderColor=""64, 255, 255, 255"" FillColor=""128, 255, 255, 255"" FillGradientEndColor=""220, 255, 255, 255"" _Template_=""All""><LabelStyle TextColor=""White"" _Template_=""All"" /><MajorTickMark BorderColor=""180, 255, 255, 255"" FillColor=""65, 140, 240"" _Template_=""All"" /><MinorTickMark BorderColor=""128, 255, 255, 255"" FillColor=""65, 140, 240"" _Template_=""All"" /></LinearScale></Scales><Ranges><LinearRange FillColor=""Transparent"" _Template_=""All"" /></Ranges><Pointers><LinearPointer ThermometerBackColor="""" ThermometerBackGradientEndColor="""" BorderColor=""32, 0, 0, 0"" FillColor=""220, 255, 255, 255"" FillGradientEndColor=""180, 255, 0, 0"" _Template_=""All"" /></Pointers><BackFrame FrameColor=""Black"" FrameGradientEndColor=""DimGray"" BackColor=""DimGray"" BackGradientEndColor=""DarkGray"" _Template_=""All"" /></LinearGauge></LinearGauges></GaugeCore>";
        /// <summary>
        /// Combined SimpleBlack template for GaugeType.All, joining the circular section of
        /// blackGreyTemplateCircular and the linear section of blackGreyTemplateLinear under one
        /// root.
        /// </summary>
        private const string blackGreyTemplateAll = @"<GaugeCore><CircularGauges><CircularGauge _Template_=""All""><Scales><CircularScale BorderColor=""Transparent"" FillColor=""80, 255, 255, 255"" FillGradientEndColor=""220, 255, 255, 255"" _Template_=""All""><LabelStyle TextColor=""White"" _Template_=""All"" /><MajorTickMark BorderColor=""128, 255, 255, 255"" FillColor=""65, 140, 240"" _Template_=""All"" /><MinorTickMark BorderColor=""Transparent"" FillColor=""128, 255, 255, 255"" _Template_=""All"" /></CircularScale></Scales><Ranges><CircularRange BorderColor=""Transparent"" FillColor=""Transparent"" _Template_=""All"" /></Ranges><Pointers><CircularPointer CapFillColor=""Gray"" BorderColor=""64, 0, 0, 0"" _Template_=""All"" /></Pointers><BackFrame FrameColor=""DimGray"" FrameGradientEndColor=""Black"" BackColor=""DimGray"" BackGradientEndColor=""DarkGray"" _Template_=""All"" /></CircularGauge></CircularGauges><LinearGauges><LinearGauge _Template_=""All""><Scales><LinearScale BorderColor=""64, 255, 255, 255"" FillColor=""128, 255, 255, 255"" FillGradientEndColor=""220, 255, 255, 255"" _Template_=""All""><LabelStyle TextColor=""White"" _Template_=""All"" /><MajorTickMark BorderColor=""180, 255, 255, 255"" FillColor=""65, 140, 240"" _Template_=""All"" /><MinorTickMark BorderColor=""128, 255, 255, 255"" FillColor=""65, 140, 240"" _Template_=""All"" /></LinearScale></Scales><Ranges><LinearRange FillColor=""Transparent"" _Template_=""All"" /></Ranges><Pointers><LinearPointer ThermometerBackColor="""" ThermometerBackGradientEndColor="""" BorderColor=""32, 0, 0, 0"" FillColor=""220, 255, 255, 255"" FillGradientEndColor=""180, 255, 0, 0"" _Template_=""All"" /></Pointers><BackFrame FrameColor=""Black"" FrameGradientEndColor=""DimGray"" BackColor=""DimGray"" BackGradientEndColor=""DarkGray"" _Template_=""All"" /></LinearGauge></LinearGauges></GaugeCore>";

        /// <summary>
        /// Circular template for the PaleGrey theme. It sets MajorTickMark BorderWidth="0", gives
        /// the circular range a Yellow FillGradientEndColor while its fill stays Transparent, and
        /// uses a cap fill gradient ending in DarkGray.
        /// </summary>
        private const string blueGreyTemplateCircular = @"<GaugeCore><CircularGauges><CircularGauge _Template_=""All""><Scales><CircularScale BorderColor=""128, 255, 255, 255"" FillColor=""16, 0, 0, 0"" FillGradientEndColor=""220, 255, 255, 255"" _Template_=""All""><LabelStyle TextColor=""26, 59, 105"" _Template_=""All"" /><MajorTickMark BorderColor=""32, 0, 0, 0"" BorderWidth=""0"" FillColor=""128, 65, 140, 240"" _Template_=""All"" /><MinorTickMark BorderColor=""Transparent"" FillColor=""16, 0, 0, 0"" _Template_=""All"" /></CircularScale></Scales><Ranges><CircularRange BorderColor=""Transparent"" FillColor=""Transparent"" FillGradientEndColor=""Yellow"" _Template_=""All"" /></Ranges><Pointers><CircularPointer CapFillColor=""188, 205, 215"" CapFillGradientEndColor=""DarkGray"" BorderColor=""64, 0, 0, 0"" FillGradientEndColor=""65, 140, 240"" _Template_=""All"" /></Pointers><BackFrame FrameColor=""188, 205, 215"" FrameGradientEndColor=""Black"" BackColor=""205, 220, 228"" BackGradientEndColor=""DarkGray"" _Template_=""All"" /></CircularGauge></CircularGauges></GaugeCore>";
        /// <summary>
        /// Linear template for PaleGrey; the linear range repeats the Yellow gradient end color of
        /// the circular version, and the linear pointer has empty thermometer back colors.
        /// </summary>
        private const string blueGreyTemplateLinear = @"<GaugeCore><LinearGauges><LinearGauge _Template_=""All""><Scales><LinearScale BorderColor=""64, 255, 255, 255"" FillColor=""16, 0, 0, 0"" FillGradientEndColor=""220, 255, 255, 255"" _Template_=""All""><LabelStyle TextColor=""26, 59, 105"" _Template_=""All"" /><MajorTickMark BorderColor=""180, 255, 255, 255"" FillColor=""128, 65, 140, 240"" _Template_=""All"" /><MinorTickMark BorderColor=""128, 255, 255, 255"" FillColor=""16, 0, 0, 0"" _Template_=""All"" /></LinearScale></Scales><Ranges><LinearRange FillColor=""Transparent"" FillGradientEndColor=""Yellow"" _Template_=""All"" /></Ranges><Pointers><LinearPointer ThermometerBackColor="""" ThermometerBackGradientEndColor="""" BorderColor=""32, 0, 0, 0"" FillColor=""220, 255, 255, 255"" FillGradientEndColor=""180, 65, 140, 240"" _Template_=""All"" /></Pointers><BackFrame FrameColor=""188, 205, 215"" FrameGradientEndColor=""Black"" BackColor=""205, 220, 228"" BackGradientEndColor=""DarkGray"" _Template_=""All"" /></LinearGauge></LinearGauges></GaugeCore>";
        /// <summary>
        /// Combined PaleGrey template for GaugeType.All, made of the circular section of
        /// blueGreyTemplateCircular followed by the linear section of blueGreyTemplateLinear.
        /// </summary>
        private const string blueGreyTemplateAll = @"<GaugeCore><CircularGauges><CircularGauge _Template_=""All""><Scales><CircularScale BorderColor=""128, 255, 255, 255"" FillColor=""16, 0, 0, 0"" FillGradientEndColor=""220, 255, 255, 255"" _Template_=""All""><LabelStyle TextColor=""26, 59, 105"" _Template_=""All"" /><MajorTickMark BorderColor=""32, 0, 0, 0"" BorderWidth=""0"" FillColor=""128, 65, 140, 240"" _Template_=""All"" /><MinorTickMark BorderColor=""Transparent"" FillColor=""16, 0, 0, 0"" _Template_=""All"" /></CircularScale></Scales><Ranges><CircularRange BorderColor=""Transparent"" FillColor=""Transparent"" FillGradientEndColor=""Yellow"" _Template_=""All"" /></Ranges><Pointers><CircularPointer CapFillColor=""188, 205, 215"" CapFillGradientEndColor=""DarkGray"" BorderColor=""64, 0, 0, 0"" FillGradientEndColor=""65, 140, 240"" _Template_=""All"" /></Pointers><BackFrame FrameColor=""188, 205, 215"" FrameGradientEndColor=""Black"" BackColor=""205, 220, 228"" BackGradientEndColor=""DarkGray"" _Template_=""All"" /></CircularGauge></CircularGauges><LinearGauges><LinearGauge _Template_=""All""><Scales><LinearScale BorderColor=""64, 255, 255, 255"" FillColor=""16, 0, 0, 0"" FillGradientEndColor=""220, 255, 255, 255"" _Template_=""All""><LabelStyle TextColor=""26, 59, 105"" _Template_=""All"" /><MajorTickMark BorderColor=""180, 255, 255, 255"" FillColor=""128, 65, 140, 240"" _Template_=""All"" /><MinorTickMark BorderColor=""128, 255, 255, 255"" FillColor=""16, 0, 0, 0"" _Template_=""All"" /></LinearScale></Scales><Ranges><LinearRange FillColor=""Transparent"" FillGradientEndColor=""Yellow"" _Template_=""All"" /></Ranges><Pointers><LinearPointer ThermometerBackColor="""" ThermometerBackGradientEndColor="""" BorderColor=""32, 0, 0, 0"" FillColor=""220, 255, 255, 255"" FillGradientEndColor=""180, 65, 140, 240"" _Template_=""All"" /></Pointers><BackFrame FrameColor=""188, 205, 215"" FrameGradientEndColor=""Black"" BackColor=""205, 220, 228"" BackGradientEndColor=""DarkGray"" _Template_=""All"" /></LinearGauge></LinearGauges></GaugeCore>";

        /// <summary>
        /// Circular template for the ElectricBlue theme. Ranges get a Lime FillGradientEndColor,
        /// the pointer cap runs from WhiteSmoke to Gainsboro, and the back frame uses numeric frame
        /// colors with a WhiteSmoke to Gainsboro back gradient.
        /// </summary>
        private const string lightGreyTemplateCircular = @"<GaugeCore><CircularGauges><CircularGauge _Template_=""All""><Scales><CircularScale BorderColor=""128, 255, 255, 255"" FillColor=""16, 0, 0, 0"" FillGradientEndColor=""220, 255, 255, 255"" _Template_=""All""><LabelStyle TextColor=""26, 59, 105"" _Template_=""All"" /><MajorTickMark BorderColor=""32, 0, 0, 0"" BorderWidth=""0"" FillColor=""128, 65, 140, 240"" _Template_=""All"" /><MinorTickMark BorderColor=""Transparent"" FillColor=""32, 0, 0, 0"" _Template_=""All"" /></CircularScale></Scales><Ranges><CircularRange BorderColor=""Transparent"" FillColor=""Transparent"" FillGradientEndColor=""Lime"" _Template_=""All"" /></Ranges><Pointers><CircularPointer CapFillColor=""WhiteSmoke"" CapFillGradientEndColor=""Gainsboro"" BorderColor=""64, 0, 0, 0"" _Template_=""All"" /></Pointers><BackFrame FrameColor=""131, 184, 255"" FrameGradientEndColor=""0, 81, 190"" BackColor=""WhiteSmoke"" BackGradientEndColor=""Gainsboro"" _Template_=""All"" /></CircularGauge></CircularGauges></GaugeCore>";
        /// <summary>
        /// Linear template for ElectricBlue. Its linear pointer entry has no FillGradientEndColor
        /// attribute, unlike the linear templates of the other four themes; the minor tick mark
        /// fill is also a different value from the circular version.
        /// </summary>
        private const string lightGreyTemplateLinear = @"<GaugeCore><LinearGauges><LinearGauge _Template_=""All""><Scales><LinearScale BorderColor=""64, 255, 255, 255"" FillColor=""16, 0, 0, 0"" FillGradientEndColor=""220, 255, 255, 255"" _Template_=""All""><LabelStyle TextColor=""26, 59, 105"" _Template_=""All"" /><MajorTickMark BorderColor=""180, 255, 255, 255"" FillColor=""128, 65, 140, 240"" _Template_=""All"" /><MinorTickMark BorderColor=""128, 255, 255, 255"" FillColor=""8, 0, 0, 0"" _Template_=""All"" /></LinearScale></Scales><Ranges><LinearRange FillColor=""Transparent"" FillGradientEndColor=""Lime"" _Template_=""All"" /></Ranges><Pointers><LinearPointer ThermometerBackColor="""" ThermometerBackGradientEndColor="""" BorderColor=""32, 0, 0, 0"" FillColor=""220, 255, 255, 255"" _Template_=""All"" /></Pointers><BackFrame FrameColor=""131, 184, 255"" FrameGradientEndColor=""0, 81, 190"" BackColor=""WhiteSmoke"" BackGradientEndColor=""Gainsboro"" _Template_=""All"" /></LinearGauge></LinearGauges></GaugeCore>";
        /// <summary>
        /// Combined ElectricBlue template for GaugeType.All, joining the circular section of
        /// lightGreyTemplateCircular and the linear section of lightGreyTemplateLinear under one
        /// GaugeCore root.
        /// </summary>
        private const string lightGreyTemplateAll = @"<GaugeCore><CircularGauges><CircularGauge _Template_=""All""><Scales><CircularScale BorderColor=""128, 255, 255, 255"" FillColor=""16, 0, 0, 0"" FillGradientEndColor=""220, 255, 255, 255"" _Template_=""All""><LabelStyle TextColor=""26, 59, 105"" _Template_=""All"" /><MajorTickMark BorderColor=""32, 0, 0, 0"" BorderWidth=""0"" FillColor=""128, 65, 140, 240"" _Template_=""All"" /><MinorTickMark BorderColor=""Transparent"" FillColor=""32, 0, 0, 0"" _Template_=""All"" /></CircularScale></Scales><Ranges><CircularRange BorderColor=""Transparent"" FillColor=""Transparent"" FillGradientEndColor=""Lime"" _Template_=""All"" /></Ranges><Pointers><CircularPointer CapFillColor=""WhiteSmoke"" CapFillGradientEndColor=""Gainsboro"" BorderColor=""64, 0, 0, 0"" _Template_=""All"" /></Pointers><BackFrame FrameColor=""131, 184, 255"" FrameGradientEndColor=""0, 81, 190"" BackColor=""WhiteSmoke"" BackGradientEndColor=""Gainsboro"" _Template_=""All"" /></CircularGauge></CircularGauges><LinearGauges><LinearGauge _Template_=""All""><Scales><LinearScale BorderColor=""64, 255, 255, 255"" FillColor=""16, 0, 0, 0"" FillGradientEndColor=""220, 255, 255, 255"" _Template_=""All""><LabelStyle TextColor=""26, 59, 105"" _Template_=""All"" /><MajorTickMark BorderColor=""180, 255, 255, 255"" FillColor=""128, 65, 140, 240"" _Template_=""All"" /><MinorTickMark BorderColor=""128, 255, 255, 255"" FillColor=""8, 0, 0, 0"" _Template_=""All"" /></LinearScale></Scales><Ranges><LinearRange FillColor=""Transparent"" FillGradientEndColor=""Lime"" _Template_=""All"" /></Ranges><Pointers><LinearPointer ThermometerBackColor="""" ThermometerBackGradientEndColor="""" BorderColor=""32, 0, 0, 0"" FillColor=""220, 255, 255, 255"" _Template_=""All"" /></Pointers><BackFrame FrameColor=""131, 184, 255"" FrameGradientEndColor=""0, 81, 190"" BackColor=""WhiteSmoke"" BackGradientEndColor=""Gainsboro"" _Template_=""All"" /></LinearGauge></LinearGauges></GaugeCore>";

        #endregion // Predefined Templates

        /// <summary>
        /// This method is used to apply predefined color schemes to gauge
        /// </summary>
        /// <param name="gauge">Gauge Container</param>
        /// <param name="gaugeType">Type of the gauge. (Linear, Circular or Both)</param>
        /// <param name="theme">Color theme</param>
        public static void AutoColor(Dundas.Gauges.WinControl.GaugeContainer gauge, GaugeType gaugeType, GaugeColorTheme theme)
        {
            // set template mode, restored with the serializable content below
            bool savedTemplateMode = gauge.Serializer.TemplateMode;
            // The previous TemplateMode was read first so the end of AutoColor can put it back. A
            // null gauge already fails on that read with a NullReferenceException, before any
            // serializer setting is changed.
            gauge.Serializer.TemplateMode = true;

            // save serializable content to allow other properties changes 
            string savedSerializableContent = gauge.Serializer.SerializableContent;

            // set serializable content to allow only color changes
            // Template Mode property is not included to avoid theme switch after loading the template
            gauge.Serializer.SerializableContent = "*.BorderColor,*.FillColor,*.FillGradientEndColor,*.CapFillColor,*.CapFillGradientEndColor,*.FrameColor,*.FrameGradientEndColor,*.BackColor";

            // Outer switch on theme, inner switch on gauge type, so at most one LoadTemplate call
            // runs per AutoColor call. Theme names and constant names differ: PaleBlue uses
            // lightBlue, Midnight uses blackBlue, SimpleBlack uses blackGrey, PaleGrey uses
            // blueGrey and ElectricBlue uses lightGrey. A theme or gaugeType value outside the
            // declared enum members matches no case, so nothing is loaded, but the serializer
            // settings are still restored afterwards.
            switch (theme)
            {
                // PaleBlue selects among the three lightBlue templates.
                case GaugeColorTheme.PaleBlue:
                    // The inner switch picks the template that holds only the gauge sections the
                    // caller asked for.
                    switch (gaugeType)
                    {
                        // Circular loads a string whose GaugeCore holds only a CircularGauges
                        // section.
                        case GaugeType.Circular:
                            LoadTemplate(lightBlueTemplateCircular, gauge);
                            break;

                        // Linear loads a string with only a LinearGauges section. Example: theme
                        // PaleBlue with GaugeType.Linear takes this branch and passes
                        // lightBlueTemplateLinear, which contains no circular gauge entries.
                        case GaugeType.Linear:
                            LoadTemplate(lightBlueTemplateLinear, gauge);
                            break;

                        // All loads the combined string, covering circular and linear gauges in
                        // one Load call.
                        case GaugeType.All:
                            LoadTemplate(lightBlueTemplateAll, gauge);
                            break;
                    }
                    // Ends the PaleBlue case; the inner breaks only leave the inner switch, and C#
                    // does not allow falling through into the next theme case.
                    break;

                // Midnight selects among the three blackBlue templates. Example: Midnight with
                // GaugeType.Circular takes this case and then the inner Circular branch, loading
                // blackBlueTemplateCircular.
                case GaugeColorTheme.Midnight:
                    switch (gaugeType)
                    {
                        case GaugeType.Circular:
                            LoadTemplate(blackBlueTemplateCircular, gauge);
                            break;

                        case GaugeType.Linear:
                            LoadTemplate(blackBlueTemplateLinear, gauge);
                            break;

                        case GaugeType.All:
                            LoadTemplate(blackBlueTemplateAll, gauge);
                            break;
                    }
                    break;

                // SimpleBlack selects among the three blackGrey templates.
                case GaugeColorTheme.SimpleBlack:
                    switch (gaugeType)
                    {
                        case GaugeType.Circular:
                            LoadTemplate(blackGreyTemplateCircular, gauge);
                            break;

                        case GaugeType.Linear:
                            LoadTemplate(blackGreyTemplateLinear, gauge);
                            break;

                        case GaugeType.All:
                            LoadTemplate(blackGreyTemplateAll, gauge);
                            break;
                    }
                    break;


                // PaleGrey selects among the three blueGrey templates.
                case GaugeColorTheme.PaleGrey:
                    switch (gaugeType)
                    {
                        case GaugeType.Circular:
                            LoadTemplate(blueGreyTemplateCircular, gauge);
                            break;

                        case GaugeType.Linear:
                            LoadTemplate(blueGreyTemplateLinear, gauge);
                            break;

                        case GaugeType.All:
                            LoadTemplate(blueGreyTemplateAll, gauge);
                            break;
                    }
                    break;
                // ElectricBlue selects among the three lightGrey templates.
                case GaugeColorTheme.ElectricBlue:
                    switch (gaugeType)
                    {
                        case GaugeType.Circular:
                            LoadTemplate(lightGreyTemplateCircular, gauge);
                            break;

                        case GaugeType.Linear:
                            LoadTemplate(lightGreyTemplateLinear, gauge);
                            break;

                        case GaugeType.All:
                            LoadTemplate(lightGreyTemplateAll, gauge);
                            break;
                    }
                    break;
            }

            // restore serializable content and template mode
            gauge.Serializer.SerializableContent = savedSerializableContent;
            // SerializableContent is restored first and TemplateMode last. The restore runs only
            // once the switch completes normally; if Serializer.Load throws, both statements are
            // skipped and the serializer keeps template mode and the color-only content list.
            gauge.Serializer.TemplateMode = savedTemplateMode;
        }

        /// <summary>
        /// Private method takes template string and applies it to the current gauge instance
        /// </summary>
        /// <param name="template">Template string</param>
        /// <param name="gauge">Current gauge instance</param>
        private static void LoadTemplate(string template, Dundas.Gauges.WinControl.GaugeContainer gauge)
        {
            // The template is written into an in-memory stream because Serializer.Load takes a
            // stream, not a string.
            MemoryStream ms = new MemoryStream();
            // A StreamWriter built on a stream with no encoding given writes UTF-8 without a byte
            // order mark.
            StreamWriter sw = new StreamWriter(ms);
            sw.Write(template);
            // Flush moves the writer's buffered characters into the MemoryStream; without it the
            // stream can be empty or hold only part of the template when Load reads it.
            sw.Flush();
            // Writing leaves Position at the end of the data, so it is reset to 0; otherwise Load
            // would start reading where the data ends.
            ms.Position = 0;

            // Load reads the template into the container using whatever TemplateMode and
            // SerializableContent the serializer holds at that moment. AutoColor sets both before
            // calling, so LoadTemplate depends on being called from there.
            gauge.Serializer.Load(ms);
        }
    }
}
