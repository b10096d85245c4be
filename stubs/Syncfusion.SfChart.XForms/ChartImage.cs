// Stand-in for the Syncfusion SfChart control: draws a chart (strip lines, visible series, axes
// with their labels and titles) into a PNG with SkiaSharp.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SkiaSharp;
using Xamarin.Forms;

namespace Syncfusion.SfChart.XForms
{
    static class ChartImage
    {
        const float Margin = 56;

        public static Stream Draw(SfChart chart, int width, int height)
        {
            var xAxis = chart.PrimaryAxis ?? new DateTimeAxis();
            var yAxis = chart.SecondaryAxis ?? new NumericalAxis();
            var series = chart.Series.Where(s => s.IsVisible).ToList();
            var points = series.ToDictionary(s => s, s => s.GetPoints());
            var all = points.Values.SelectMany(p => p).ToList();

            var (xMin, xMax) = xAxis.GetRange(all.Count > 0 ? all.Min(p => p.X) : 0, all.Count > 0 ? all.Max(p => p.X) : 1);
            (xMin, xMax) = xAxis.Visible(xMin, xMax);
            var plot = new SKRect(Margin, 24, width - Margin, height - Margin);

            // Each Y axis takes its range from the series measured on it.
            var yRanges = new Dictionary<ChartAxis, (double Min, double Max)>();
            foreach (var axis in new[] { yAxis }.Concat(series.Select(s => s.YAxis)).Where(a => a != null).Distinct())
            {
                var values = series.Where(s => (s.YAxis ?? yAxis) == axis).SelectMany(s => points[s]).Select(p => p.Y).ToList();
                var range = axis.GetRange(values.Count > 0 ? values.Min() : 0, values.Count > 0 ? values.Max() : 1);
                yRanges[axis] = axis.Visible(range.Min, range.Max);
            }

            float X(double v) => plot.Left + (float)((v - xMin) / (xMax - xMin)) * plot.Width;
            float Y(ChartAxis axis, double v) => plot.Bottom - (float)((v - yRanges[axis].Min) / (yRanges[axis].Max - yRanges[axis].Min)) * plot.Height;

            using (var surface = SKSurface.Create(new SKImageInfo(Math.Max(width, 1), Math.Max(height, 1))))
            {
                var canvas = surface.Canvas;
                canvas.Clear(SKColors.White);

                // Strip lines: horizontal bands on the Y axis, vertical bands on the X axis.
                foreach (ChartStripLine line in yAxis.StripLineItems)
                    if (line.IsVisible)
                        Band(canvas, line, new SKRect(plot.Left, Y(yAxis, line.Range.End), plot.Right, Y(yAxis, line.Range.Start)));
                foreach (ChartStripLine line in xAxis.StripLineItems)
                    if (line.IsVisible)
                        Band(canvas, line, new SKRect(X(line.Range.Start), plot.Top, X(line.Range.End), plot.Bottom));

                canvas.Save();
                canvas.ClipRect(plot);
                foreach (var s in series)
                {
                    var line = s as XyDataSeries;
                    using (var paint = new SKPaint { Style = SKPaintStyle.Stroke, IsAntialias = s.EnableAntiAliasing, StrokeWidth = (float)(line?.StrokeWidth ?? 2), Color = ToSk(s.Color, Color.Blue, s.Opacity) })
                    using (var path = new SKPath())
                    {
                        if (line?.StrokeDashArray != null && line.StrokeDashArray.Length >= 2)
                            paint.PathEffect = SKPathEffect.CreateDash(line.StrokeDashArray.Select(d => (float)d).ToArray(), 0);
                        var axis = s.YAxis ?? yAxis;
                        var first = true;
                        foreach (var p in points[s].OrderBy(p => p.X))
                        {
                            if (first) path.MoveTo(X(p.X), Y(axis, p.Y)); else path.LineTo(X(p.X), Y(axis, p.Y));
                            first = false;
                        }
                        canvas.DrawPath(path, paint);
                    }
                }
                canvas.Restore();

                using (var axisPaint = new SKPaint { Style = SKPaintStyle.Stroke, Color = SKColors.Gray, StrokeWidth = 1 })
                    canvas.DrawRect(plot, axisPaint);

                // X labels below the plot, five of them, each passed through LabelCreated.
                for (var i = 0; i <= 4; i++)
                {
                    var v = xMin + (xMax - xMin) * i / 4;
                    Text(canvas, xAxis.CreateLabel(v), xAxis.LabelStyle, X(v), plot.Bottom + 14, SKTextAlign.Center);
                }
                Text(canvas, xAxis.Title?.Text, xAxis.Title, plot.MidX, height - 6, SKTextAlign.Center);

                // Y labels: the main axis on the left, an opposed axis on the right.
                foreach (var pair in yRanges)
                {
                    var right = pair.Key.OpposedPosition;
                    for (var i = 0; i <= 4; i++)
                    {
                        var v = pair.Value.Min + (pair.Value.Max - pair.Value.Min) * i / 4;
                        Text(canvas, pair.Key.CreateLabel(v), pair.Key.LabelStyle, right ? plot.Right + 4 : plot.Left - 4, Y(pair.Key, v) + 4, right ? SKTextAlign.Left : SKTextAlign.Right);
                    }
                    Text(canvas, pair.Key.Title?.Text, pair.Key.Title, right ? plot.Right : plot.Left, 14, right ? SKTextAlign.Right : SKTextAlign.Left);
                }

                var stream = new MemoryStream();
                using (var image = surface.Snapshot())
                using (var data = image.Encode(SKEncodedImageFormat.Png, 100))
                    data.SaveTo(stream);
                stream.Position = 0;
                return stream;
            }
        }

        static void Band(SKCanvas canvas, ChartStripLine line, SKRect rect)
        {
            using (var fill = new SKPaint { Style = SKPaintStyle.Fill, Color = ToSk(line.FillColor, Color.Transparent, 1) })
                canvas.DrawRect(rect, fill);
            if (line.StrokeWidth > 0)
                using (var stroke = new SKPaint { Style = SKPaintStyle.Stroke, StrokeWidth = (float)line.StrokeWidth, Color = ToSk(line.StrokeColor, Color.Transparent, 1) })
                    canvas.DrawRect(rect, stroke);
            // The label is always centred in the band. The label style's HorizontalAlignment,
            // VerticalAlignment and Angle are ignored here, though SfChart applies them.
            Text(canvas, line.Text, line.LabelStyle, rect.MidX, rect.MidY, SKTextAlign.Center);
        }

        static void Text(SKCanvas canvas, string text, ChartLabelStyle style, float x, float y, SKTextAlign align)
        {
            if (string.IsNullOrEmpty(text))
                return;
            var size = (float)(style?.EffectiveFontSize ?? 12);
            // Only the font size is taken from the style. FontAttributes and BackgroundColor are
            // ignored in this stub, though SfChart applies them to its labels.
            using (var font = new SKFont(SKTypeface.Default, size))
            using (var paint = new SKPaint { IsAntialias = true, Color = ToSk(style?.TextColor ?? Color.Default, Color.Black, 1) })
            {
                foreach (var line in text.Split('\n'))
                {
                    canvas.DrawText(line.Trim(), x, y, align, font, paint);
                    y += size + 2;
                }
            }
        }

        static SKColor ToSk(Color color, Color fallback, double opacity)
        {
            var c = color.IsDefault ? fallback : color;
            return new SKColor((byte)(c.R * 255), (byte)(c.G * 255), (byte)(c.B * 255), (byte)(c.A * Math.Max(0, Math.Min(1, opacity)) * 255));
        }
    }
}
