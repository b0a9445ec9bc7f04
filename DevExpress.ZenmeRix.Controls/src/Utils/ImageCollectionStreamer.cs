using System;
#if !SL
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.ComponentModel.Design.Serialization;
#endif
using System.ComponentModel;
using System.IO;
using System.ComponentModel.Design;
using System.Drawing;
using System.ComponentModel.Design.Serialization;
using DevExpress.ZenmeRix.Controls.Utils.Design;
using System.Runtime.Serialization;
using System.Drawing.Imaging;
namespace DevExpress.ZenmeRix.Controls.Utils {
    [Serializable, TypeConverter(typeof(BinaryTypeConverter))]
    public class ImageCollectionStreamer : ISerializable {
        private ImageCollection collection;
	    static ImageCollectionStreamer() {
		    DXAssemblyResolverEx.Init();
	    }
        public ImageCollectionStreamer(ImageCollection collection) {
            this.collection = collection;
        }
        private ImageCollectionStreamer(SerializationInfo si, StreamingContext context) {
            if(si.MemberCount == 0) return;
            byte[] data = si.GetValue("Data", typeof(object)) as byte[];
            if(data == null) return;
            Size size = (Size)si.GetValue("ImageSize", typeof(Size));
            collection = new ImageCollection();
            collection.ImageSize = size;
            int pos = 0;
            while(pos < data.Length) {
                int length = GetSize(data, pos);
                pos += sizeof(int);
                if(length == 0) return;
                MemoryStream ms = new MemoryStream(data, pos, length);
                Image image = Image.FromStream(ms);
                if(image == null) return;
                collection.Images.AddCore(image);
                pos += length;
            }
        }
        static ImageFormat GetFormat(Image image) {
            ImageFormat format = image.RawFormat;
            if(format.Equals(ImageFormat.Jpeg) || format.Equals(ImageFormat.MemoryBmp))
                format = ImageFormat.Png;
            return format;
        }
        static ImageCodecInfo FindCodec(ImageFormat format) {
            ImageCodecInfo[] codecs = ImageCodecInfo.GetImageEncoders();
            foreach(ImageCodecInfo codec in codecs)
                if(codec.FormatID.Equals(format.Guid))
                    return codec;
            return null;
            
        }
        public static ImageCodecInfo GetCodec(Image image) {
            ImageFormat format = GetFormat(image);
            ImageCodecInfo res = FindCodec(format);
            if(res == null) res = FindCodec(ImageFormat.Png);
            return res;
        }
        public ImageCollection Collection { get { return collection; } }
		#region ISerializable Members
        void ISerializable.GetObjectData(SerializationInfo si, StreamingContext context) {
            if(collection == null || collection.Images.Count == 0) return;
            using(MemoryStream ms = GetSerializationStream()) {
                si.AddValue("ImageSize", collection.ImageSize);
                si.AddValue("Data", ms.ToArray());
            }
        }
		#endregion
        MemoryStream GetSerializationStream() {
            MemoryStream ms = new MemoryStream();
            foreach(Image image in collection.Images) {
                MemoryStream fms = new MemoryStream();
                image.Save(fms, GetCodec(image), null);
                fms.Seek(0, SeekOrigin.Begin);
                byte[] intBuff = GetSize((int)fms.Length);
                ms.Write(intBuff, 0, intBuff.Length);
                fms.WriteTo(ms);
                fms.Close();
            }
            ms.Seek(0, SeekOrigin.Begin);
            return ms;
        }
        byte[] GetSize(int size) {
            byte[] res = new byte[4];
            res[0] = (byte)(size & 0xff);
            res[1] = (byte)((size >> 8) & 0xff);
            res[2] = (byte)((size >> 16) & 0xff);
            res[3] = (byte)((size >> 24) & 0xff);
            return res;
        }                                
        int GetSize(byte[] size, int position) {
            return ((size[position]) | (size[position + 1] << 8) | (size[position + 2] << 16) | (size[position + 3] << 24));
        }
    }
}
