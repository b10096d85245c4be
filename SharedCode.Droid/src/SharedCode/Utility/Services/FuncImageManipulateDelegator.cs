/*
 * Wraps native image helpers in methods that return tasks for shared code. Each method runs its
 * native call synchronously and returns the result as an already completed task. The resize and
 * square methods first read the stream into bytes.
 */
using System.IO;
using Core.Utility.Extentions;
using Core.Utility.Services;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace SharedCode.Utility.Services
{
    public class FuncImageManipulateDelegator
    {
        public async Task<Stream> ConvertPngToJpeg(Stream stream)
        {
            return ImageManipulatorNative.ConvertPngToJpeg(stream);
        }

        public async Task<byte[]> ResizeImage( Stream stream,  int width,  int height)
        {
            return ImageManipulatorNative.ResizeImage(stream.ToImageBytes(), width, height);
        }

        public async Task<byte[]> SquareImage(Stream stream,  int sideLength)
        {
            return ImageManipulatorNative.SquareImage(stream.ToImageBytes(), sideLength);
        }

        /// <summary>
        /// The two view methods draw a Forms view at the given width and height, one returning an
        /// image source and the other a stream.
        /// </summary>
        public async Task<ImageSource> CreateImage(View inputView, int width, int height)
        {
            return ImageCreatorNative.CreateImageSourceFromView(inputView, width, height);
        }
        public async Task<Stream> CreateImageStream(View inputView, int width, int height)
        {
            return ImageCreatorNative.CreateImageStreamFromView(inputView, width, height);
        }
    }
}
