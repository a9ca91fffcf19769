using System;
using System.Drawing;
using System.IO;

namespace ZALVAREN.EddDtmSuite.Runtime.DeviceDocumentation
{
    public partial class Picture
    {
        /// <summary>
        /// Turns the hex text written by serializePicture (two characters per byte) back into an image.
        /// An empty text gives no image.
        /// </summary>
        private Image deserializePicture(string data)
        {
            if (string.IsNullOrEmpty(data))
                return null;

            byte[] imgBytes = new byte[data.Length / 2];
            for (int i = 0; i < imgBytes.Length; i++)
                imgBytes[i] = Convert.ToByte(data.Substring(2 * i, 2), 16);

            // The stream stays open: an image read from a stream needs it for its lifetime.
            return Image.FromStream(new MemoryStream(imgBytes));
        }
    }
}
