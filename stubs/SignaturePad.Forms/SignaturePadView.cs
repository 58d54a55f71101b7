// Stand-in for SignaturePad.Forms: a view that keeps the drawn strokes and renders them to PNG or JPEG with SkiaSharp.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using SkiaSharp;
using Xamarin.Forms;

namespace SignaturePad.Forms
{
    public enum SignatureImageFormat { Png, Jpeg }

    public class ImageConstructionSettings
    {
        public Color? StrokeColor { get; set; }
        public Color? BackgroundColor { get; set; }
        public float? StrokeWidth { get; set; }
    }

    public class SignaturePadView : ContentView
    {
        static BindableProperty P<T>(string name, T def) => BindableProperty.Create(name, typeof(T), typeof(SignaturePadView), def);
        public static readonly BindableProperty StrokeColorProperty = P(nameof(StrokeColor), Color.Black);
        public static readonly BindableProperty StrokeWidthProperty = P(nameof(StrokeWidth), 2f);
        public static readonly BindableProperty PromptTextProperty = P(nameof(PromptText), "X");
        public static readonly BindableProperty PromptTextColorProperty = P(nameof(PromptTextColor), Color.Gray);
        public static readonly BindableProperty CaptionTextProperty = P(nameof(CaptionText), "");
        public static readonly BindableProperty CaptionTextColorProperty = P(nameof(CaptionTextColor), Color.Gray);
        public static readonly BindableProperty ClearTextProperty = P(nameof(ClearText), "Clear");
        public static readonly BindableProperty ClearTextColorProperty = P(nameof(ClearTextColor), Color.Gray);
        public static readonly BindableProperty SignatureLineColorProperty = P(nameof(SignatureLineColor), Color.Gray);

        /// <summary>
        /// Filled only through Strokes, AddStroke and the tap handler; the library's pad also
        /// records what the user draws with a finger or pen, which this view never tracks.
        /// </summary>
        readonly List<Point[]> strokes = new List<Point[]>();
        readonly Button clear = new Button { IsVisible = false, HorizontalOptions = LayoutOptions.End, VerticalOptions = LayoutOptions.Start };

        public SignaturePadView()
        {
            var prompt = new Label { VerticalOptions = LayoutOptions.End };
            var line = new BoxView { HeightRequest = 1, VerticalOptions = LayoutOptions.End };
            var caption = new Label { HorizontalTextAlignment = TextAlignment.Center };
            prompt.SetBinding(Label.TextProperty, new Binding(nameof(PromptText), source: this));
            prompt.SetBinding(Label.TextColorProperty, new Binding(nameof(PromptTextColor), source: this));
            line.SetBinding(BoxView.ColorProperty, new Binding(nameof(SignatureLineColor), source: this));
            caption.SetBinding(Label.TextProperty, new Binding(nameof(CaptionText), source: this));
            caption.SetBinding(Label.TextColorProperty, new Binding(nameof(CaptionTextColor), source: this));
            clear.SetBinding(Button.TextProperty, new Binding(nameof(ClearText), source: this));
            clear.SetBinding(Button.TextColorProperty, new Binding(nameof(ClearTextColor), source: this));
            clear.Clicked += (s, e) => Clear();
            var grid = new Grid { RowDefinitions = { new RowDefinition(), new RowDefinition { Height = GridLength.Auto } } };
            grid.Children.Add(line);
            grid.Children.Add(prompt);
            grid.Children.Add(clear);
            grid.Children.Add(caption, 0, 1);
            Content = grid;
            // A touch that doesn't move leaves a dot, as on the real pad.
            GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => AddStroke(new[] { new Point(100, 50) })) });
        }

        public Color StrokeColor { get => (Color)GetValue(StrokeColorProperty); set => SetValue(StrokeColorProperty, value); }
        public float StrokeWidth { get => (float)GetValue(StrokeWidthProperty); set => SetValue(StrokeWidthProperty, value); }
        public string PromptText { get => (string)GetValue(PromptTextProperty); set => SetValue(PromptTextProperty, value); }
        public Color PromptTextColor { get => (Color)GetValue(PromptTextColorProperty); set => SetValue(PromptTextColorProperty, value); }
        public string CaptionText { get => (string)GetValue(CaptionTextProperty); set => SetValue(CaptionTextProperty, value); }
        public Color CaptionTextColor { get => (Color)GetValue(CaptionTextColorProperty); set => SetValue(CaptionTextColorProperty, value); }
        public string ClearText { get => (string)GetValue(ClearTextProperty); set => SetValue(ClearTextProperty, value); }
        public Color ClearTextColor { get => (Color)GetValue(ClearTextColorProperty); set => SetValue(ClearTextColorProperty, value); }
        public Color SignatureLineColor { get => (Color)GetValue(SignatureLineColorProperty); set => SetValue(SignatureLineColorProperty, value); }

        // Strokes in view coordinates; setting them stands for the user's drawing.
        public IEnumerable<IEnumerable<Point>> Strokes
        {
            get => strokes;
            set { strokes.Clear(); foreach (var s in value ?? Enumerable.Empty<IEnumerable<Point>>()) strokes.Add(s.ToArray()); clear.IsVisible = !IsBlank; }
        }

        public IEnumerable<Point> Points => strokes.SelectMany(s => s);
        public bool IsBlank => !Points.Any();

        public void AddStroke(IEnumerable<Point> points) => Strokes = strokes.Concat(new[] { points }).ToList();

        public void Clear() => Strokes = null;

        // The image is cropped to the strokes plus a small margin, as the pad does by default.
        public Task<Stream> GetImageStreamAsync(SignatureImageFormat format, ImageConstructionSettings settings = null)
        {
            var lines = strokes.Where(s => s.Length > 0).ToList();
            if (lines.Count == 0) return Task.FromResult<Stream>(null);
            float width = settings?.StrokeWidth ?? StrokeWidth, pad = width / 2 + 5;
            var all = lines.SelectMany(s => s).ToList();
            double x0 = all.Min(p => p.X) - pad, y0 = all.Min(p => p.Y) - pad;
            var info = new SKImageInfo((int)Math.Ceiling(all.Max(p => p.X) + pad - x0), (int)Math.Ceiling(all.Max(p => p.Y) + pad - y0));
            using (var surface = SKSurface.Create(info))
            using (var paint = new SKPaint { Color = Sk(settings?.StrokeColor ?? StrokeColor, SKColors.Black), StrokeWidth = width, IsAntialias = true, Style = SKPaintStyle.Stroke, StrokeCap = SKStrokeCap.Round, StrokeJoin = SKStrokeJoin.Round })
            {
                var canvas = surface.Canvas;
                canvas.Clear(Sk(settings?.BackgroundColor ?? BackgroundColor, format == SignatureImageFormat.Jpeg ? SKColors.White : SKColors.Transparent));
                foreach (var s in lines)
                {
                    using (var path = new SKPath())
                    {
                        path.MoveTo((float)(s[0].X - x0), (float)(s[0].Y - y0));
                        for (int i = 1; i < s.Length; i++) path.LineTo((float)(s[i].X - x0), (float)(s[i].Y - y0));
                        if (s.Length == 1) path.LineTo((float)(s[0].X - x0), (float)(s[0].Y - y0));
                        canvas.DrawPath(path, paint);
                    }
                }
                using (var image = surface.Snapshot())
                using (var data = image.Encode(format == SignatureImageFormat.Png ? SKEncodedImageFormat.Png : SKEncodedImageFormat.Jpeg, 100))
                    return Task.FromResult<Stream>(new MemoryStream(data.ToArray()));
            }
        }

        static SKColor Sk(Color c, SKColor fallback) => c.IsDefault ? fallback : new SKColor((byte)(c.R * 255), (byte)(c.G * 255), (byte)(c.B * 255), (byte)(c.A * 255));
    }
}
