// Stand-in for SkiaSharp.Extended.Svg (not served here): loads an SVG into a picture of the given
// size, handing the parsing and drawing on to Svg.Skia.
using System.IO;

namespace SkiaSharp.Extended.Svg
{
    public class SKSvg
    {
        readonly SKSize canvasSize;

        public SKSvg(SKSize canvasSize)
        {
            this.canvasSize = canvasSize;
        }

        public SKPicture Picture { get; private set; }

        public SKPicture Load(Stream stream)
        {
            using (var svg = new global::Svg.Skia.SKSvg())
            using (var recorder = new SKPictureRecorder())
            {
                var source = svg.Load(stream);
                var bounds = source.CullRect;
                var canvas = recorder.BeginRecording(SKRect.Create(canvasSize));
                if (bounds.Width > 0 && bounds.Height > 0)
                {
                    canvas.Scale(canvasSize.Width / bounds.Width, canvasSize.Height / bounds.Height);
                }
                canvas.DrawPicture(source);
                return Picture = recorder.EndRecording();
            }
        }
    }
}
