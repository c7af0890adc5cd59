using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using DruidAdminTool.Shared;

namespace DruidAdminTool.Components;

/// <summary>
/// A modern toggle switch (pill-style) with on/off states and smooth animation
/// </summary>
public class ToggleSwitch : Control
{
    private bool _checked;
    private Rectangle _thumbBounds;
    private Timer _animationTimer;
    private bool _animating;
    private bool _animationTarget;

    private Color _trackOnColor = DruidPalette.AmethystDark;
    private Color _trackOffColor = DruidPalette.Grey;
    private Color _thumbOnColor = Color.White;
    private Color _thumbOffColor = Color.White;
    private Color _currentThumbColor = Color.White;
    private int _animationDuration = 150; // milliseconds
    private float _animationProgress = 1f;

    /// <summary>
    /// Occurs when the Checked property changes
    /// </summary>
    [Category("Action")]
    [Description("Occurs when the Checked property changes")]
    public event EventHandler? CheckedChanged;

    /// <summary>
    /// Gets or sets a value indicating whether the toggle switch is on
    /// </summary>
    [Category("Appearance")]
    [DefaultValue(false)]
    [Description("Whether the toggle switch is checked")]
    public bool Checked
    {
        get => _checked;
        set
        {
            // Assigning the same value does nothing: no animation restarts and CheckedChanged is
            // not raised.
            if (_checked != value)
            {
                _checked = value;
                
                // Start animation
                if (this.DesignMode || !EnableAnimation)
                {
                    _animationProgress = 1f;
                    Invalidate();
                }
                else
                {
                    _animationTarget = value;
                    // Progress restarts from 0 even if a previous slide was mid-way, so a rapid
                    // second click begins the new slide from the far end.
                    _animationProgress = 0f;
                    _animating = true;
                    _animationTimer.Start();
                }
                
                // The event fires as soon as the value changes, before the animation finishes, so
                // handlers see the new Checked value at once.
                OnCheckedChanged(EventArgs.Empty);
            }
        }
    }

    /// <summary>
    /// Gets or sets the track color when on
    /// </summary>
    [Category("Appearance")]
    [Description("The track color when the toggle is on")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public Color TrackOnColor
    {
        get => _trackOnColor;
        set
        {
            _trackOnColor = value;
            Invalidate();
        }
    }

    /// <summary>
    /// Gets or sets the track color when off
    /// </summary>
    [Category("Appearance")]
    [Description("The track color when the toggle is off")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public Color TrackOffColor
    {
        get => _trackOffColor;
        set
        {
            _trackOffColor = value;
            Invalidate();
        }
    }

    /// <summary>
    /// Gets or sets the thumb color when on
    /// </summary>
    [Category("Appearance")]
    [Description("The thumb color when the toggle is on")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public Color ThumbOnColor
    {
        get => _thumbOnColor;
        set
        {
            _thumbOnColor = value;
            Invalidate();
        }
    }

    /// <summary>
    /// Gets or sets the thumb color when off
    /// </summary>
    [Category("Appearance")]
    [Description("The thumb color when the toggle is off")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public Color ThumbOffColor
    {
        get => _thumbOffColor;
        set
        {
            _thumbOffColor = value;
            Invalidate();
        }
    }

    /// <summary>
    /// Gets or sets whether animation is enabled
    /// </summary>
    [Category("Behavior")]
    [DefaultValue(true)]
    [Description("Whether animation is enabled")]
    public bool EnableAnimation { get; set; } = true;

    /// <summary>
    /// Gets or sets the animation duration in milliseconds
    /// </summary>
    [Category("Behavior")]
    [DefaultValue(150)]
    [Description("The animation duration in milliseconds")]
    public int AnimationDuration
    {
        get => _animationDuration;
        // Clamped to at least 1 ms so the tick step never divides by zero, though values below the
        // timer interval still do.
        set => _animationDuration = Math.Max(1, value);
    }

    /// <summary>
    /// Gets or sets the text displayed next to the toggle
    /// </summary>
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [EditorBrowsable(EditorBrowsableState.Always)]
    [Bindable(true)]
    public override string Text
    {
        get => base.Text;
        set
        {
            base.Text = value;
            Invalidate();
        }
    }

    /// <summary>
    /// Initializes a new instance of the ToggleSwitch class
    /// </summary>
    public ToggleSwitch()
    {
        // UserPaint with double buffering lets OnPaint draw everything without flicker, and
        // ResizeRedraw repaints on any resize.
        SetStyle(ControlStyles.UserPaint | 
                ControlStyles.AllPaintingInWmPaint | 
                ControlStyles.ResizeRedraw | 
                ControlStyles.SupportsTransparentBackColor | // This is needed for Transparent background to work
                ControlStyles.OptimizedDoubleBuffer, 
                true);

        Width = 50;
        Height = 24;
        BackColor = Color.Transparent;
        ForeColor = DruidPalette.Onyx;
        Font = new Font("Segoe UI", 9f);

        // Set up animation timer
        _animationTimer = new Timer
        {
            Interval = 10 // 10ms for smooth animation
        };
        _animationTimer.Tick += AnimationTimer_Tick;
    }

    private void AnimationTimer_Tick(object? sender, EventArgs e)
    {
        // Integer division sets the step size: 150 / 10 gives 15 ticks of 1/15 each. A duration
        // below the interval yields 0 and a division by zero, and durations that do not divide
        // evenly round the tick count down, so the slide finishes slightly early.
        _animationProgress += 1f / (_animationDuration / _animationTimer.Interval);
        
        // Progress can overshoot 1 on the final tick, so it is clamped here before the last
        // repaint and the timer stops.
        if (_animationProgress >= 1f)
        {
            _animationProgress = 1f;
            _animating = false;
            _animationTimer.Stop();
        }
        
        Invalidate();
    }

    /// <summary>
    /// Returns the thumb's left offset inside the track; OnPaint adds another padding when drawing.
    /// While animating it interpolates between padding and the travel end, otherwise it snaps to
    /// either end from _checked.
    /// </summary>
    private int CalculateThumbPosition()
    {
        // These mirror the track width and padding in OnPaint, so the thumb lands at the same spot
        // the track is drawn; changing one without the other misaligns the thumb.
        int trackWidth = ClientRectangle.Height * 2 - 8;
        int thumbWidth = ClientRectangle.Height / 2 - 4;
        int padding = 4;
        
        // _animationTarget is read instead of _checked so a slide keeps the direction it started
        // with.
        if (_animating)
        {
            float position;
            
            if (_animationTarget)
            {
                // Animating from left to right (off to on)
                position = padding + (_animationProgress * (trackWidth - 2 * padding - 2 * thumbWidth));
            }
            else
            {
                // Animating from right to left (on to off)
                position = padding + ((1f - _animationProgress) * (trackWidth - 2 * padding - 2 * thumbWidth));
            }
            
            return (int)position;
        }
        
        // Resting positions: with Height 24, trackWidth is 40 and thumbWidth 8, so on sits at 40 -
        // 16 - 4 = 20 and off at 4.
        return _checked ? (trackWidth - 2 * thumbWidth - padding) : padding;
    }

    /// <inheritdoc />
    protected override void OnPaint(PaintEventArgs e)
    {
        // Get the graphics object
        Graphics g = e.Graphics;

        // Smooth out the edges
        g.SmoothingMode = SmoothingMode.AntiAlias;

        // Calculate the toggle dimensions
        int height = ClientRectangle.Height - 8; // Height of the toggle
        // The track is about twice the height wide but never wider than the control, so a narrow
        // control squeezes the pill.
        int width = Math.Min(ClientRectangle.Height * 2 - 8, ClientRectangle.Width); // Width of the toggle, adjusted for available space
        int padding = 4; // Padding around the thumb
        int thumbSize = height - 2 * padding; // Size of the thumb

        // Draw track
        Rectangle track = new Rectangle(
            padding,
            (ClientRectangle.Height - height) / 2,
            width - 2 * padding,
            height);

        // Create path for track (pill shape)
        using (GraphicsPath trackPath = new GraphicsPath())
        {
            // The two half-circle arcs with joining lines form the pill; the arc diameter equals
            // the track height so the ends are fully round.
            trackPath.AddArc(track.X, track.Y, height, height, 90, 180);
            trackPath.AddLine(track.X + height / 2, track.Y, track.Right - height / 2, track.Y);
            trackPath.AddArc(track.Right - height, track.Y, height, height, -90, 180);
            trackPath.AddLine(track.Right - height / 2, track.Bottom, track.X + height / 2, track.Bottom);

            // Set track color
            Color trackColor;
            
            // Track and thumb colors blend with the same progress as the thumb position, so color
            // and movement finish together.
            if (_animating)
            {
                if (_animationTarget)
                {
                    // Animating from OFF to ON
                    trackColor = InterpolateColor(_trackOffColor, _trackOnColor, _animationProgress);
                    _currentThumbColor = InterpolateColor(_thumbOffColor, _thumbOnColor, _animationProgress);
                }
                else
                {
                    // Animating from ON to OFF
                    trackColor = InterpolateColor(_trackOnColor, _trackOffColor, _animationProgress);
                    _currentThumbColor = InterpolateColor(_thumbOnColor, _thumbOffColor, _animationProgress);
                }
            }
            else
            {
                // Static state
                trackColor = Checked ? _trackOnColor : _trackOffColor;
                _currentThumbColor = Checked ? _thumbOnColor : _thumbOffColor;
            }

            // Draw track
            using (SolidBrush trackBrush = new SolidBrush(trackColor))
            {
                g.FillPath(trackBrush, trackPath);
            }

            // Draw track border
            using (Pen trackPen = new Pen(ControlPaint.Dark(trackColor), 1))
            {
                g.DrawPath(trackPen, trackPath);
            }
        }

        // Calculate thumb position
        int position = CalculateThumbPosition();

        // Draw thumb
        _thumbBounds = new Rectangle(
            position + padding,
            (ClientRectangle.Height - thumbSize) / 2,
            thumbSize,
            thumbSize);

        using (Brush thumbBrush = new SolidBrush(_currentThumbColor))
        {
            g.FillEllipse(thumbBrush, _thumbBounds);
        }

        // Draw thumb border
        using (Pen thumbPen = new Pen(ControlPaint.Dark(_currentThumbColor), 1))
        {
            g.DrawEllipse(thumbPen, _thumbBounds);
        }

        // Draw text if there is any
        if (!string.IsNullOrEmpty(Text))
        {
            using (SolidBrush textBrush = new SolidBrush(ForeColor))
            {
                // Text begins to the right of the track area plus a fixed gap, so it never
                // overlaps the switch.
                int textStartX = padding + width + 2 * padding + 8;
                int textY = (ClientRectangle.Height - Font.Height) / 2;
                
                g.DrawString(Text, Font, textBrush, textStartX, textY);
            }
        }
    }

    /// <inheritdoc />
    protected override void OnClick(EventArgs e)
    {
        base.OnClick(e);
        // Clicking anywhere on the control, including its text, toggles the value.
        Checked = !Checked;
    }

    /// <inheritdoc />
    protected override void OnSizeChanged(EventArgs e)
    {
        base.OnSizeChanged(e);
        Invalidate(); // Redraw with new dimensions
    }

    /// <summary>
    /// Raises the CheckedChanged event
    /// </summary>
    protected virtual void OnCheckedChanged(EventArgs e)
    {
        CheckedChanged?.Invoke(this, e);
    }

    /// <summary>
    /// Blends each RGB channel linearly; alpha is dropped, so the result is always opaque even when
    /// both inputs are translucent.
    /// </summary>
    private static Color InterpolateColor(Color start, Color end, float amount)
    {
        // Clamping keeps every channel inside 0 to 255 so Color.FromArgb never gets an
        // out-of-range value.
        amount = Math.Clamp(amount, 0f, 1f);

        int r = (int)(start.R + (end.R - start.R) * amount);
        int g = (int)(start.G + (end.G - start.G) * amount);
        int b = (int)(start.B + (end.B - start.B) * amount);

        return Color.FromArgb(r, g, b);
    }
}
