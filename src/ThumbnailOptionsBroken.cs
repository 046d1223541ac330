/*
 * Holds thumbnail settings and writes them into iCode and gCode strings. Here ICode treats
 * ImageBorder as a sixth piece, so the iCode layout is six control bytes, the id, six bodies, then
 * Filter, MaskUrl and MaskAngle, while GCode writes size, watermark and icon as three pieces.
 * Parse and ParseNew build a new ThumbnailOptions rather than this type, and Parse reads the
 * six-piece layout from one shared enumerator per code. ThumbnailCoordinate maps a source point
 * through offset, rotation, frame padding and scaling.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Web;
using Mivolin.Thumbnails.CodeGeneration;

namespace Mivolin.Thumbnails
{
    [CompactSerializable]
    public class ThumbnailOptionsBroken : OptionsBase, IGCodeOptions
    {
        /// <summary>
        /// All pieces are created here with zero or hidden values so ICode and GCode can read every
        /// piece without null checks.
        /// </summary>
        public ThumbnailOptionsBroken()
        {
            ImageId = null;
            MaxSize = new MaxSize(0, 0);
            Filter = ImageFilter.None;
            Transform = new Transform
            {
                LeftX = 0,
                LeftY = 0,
                RightX = 0,
                RightY = 0,
                Rotation = 0
            };
            CropRectangle = new Rectangle
            {
                LeftX = 0,
                LeftY = 0,
                RightX = 0,
                RightY = 0
            };
            FullFrame = new FullFrame(0);
            Watermark = new Watermark
            {
                Visibility = ShowWatermark.Never,
                Position = Position.Center,
                MaxWidth = 95,
                Style = WatermarkStyle.White
            };
            ImageText = new ImageText
            {
                Position = Position.None
            };
            ImageIcon = new ImageIcon
            {
                Icon = Icon.None,
                Grid = Grid.None
            };
            Redeye = new RedeyePreview();
            MaskUrl = string.Empty;
            MountColor = new MountColor();
            ImageBorder = new ImageBorder();
        }
        #region ICode
        
        #region new implementation

        public string ICodeNew()
        {
            return GetCode(this, "iCode");
        }
        
        #endregion
        /// <summary>
        /// Order: control bytes for Transform, CropRectangle, FullFrame, ImageText, Redeye and
        /// ImageBorder; the id; the six bodies; then Filter, MaskUrl and MaskAngle. Parse below
        /// reads in this order.
        /// </summary>
        public string ICode()
        {
            var pieces = new List<ICompactSerializable>
            {
                Transform,
                CropRectangle,
                FullFrame,
                ImageText,
                Redeye,
                ImageBorder
            };

            var bytes = new List<byte>();
            foreach (var piece in pieces)
            {
                bytes.Add(piece.GetControlByte());
            }

            // GetValueOrDefault turns a null id into the default Guid, keeping the 16 id bytes in
            // every code.
            bytes.AddRange(ImageId.GetValueOrDefault().ToByteArray());
            foreach (var piece in pieces)
            {
                bytes.AddRange(piece.GetBytes());
            }

            // Nothing follows MaskAngle, so these three are the end of the iCode bytes.
            bytes.AddRange(ByteConverter.GetBytes((int)Filter));
            bytes.AddRange(ByteConverter.GetBytes(MaskUrl));
            bytes.AddRange(ByteConverter.GetBytes(MaskAngle));

            // PseudoUrlEncode is applied after Base64; Parse applies PseudoUrlDecode before Base64
            // decoding.
            return PseudoUrlEncode(System.Convert.ToBase64String(bytes.ToArray()));
        }
        #endregion

        #region GCode
        
        #region new implementation
        public string GCodeNew()
        {
            return GetCode(this, "gCode");
        }

        #endregion
        /// <summary>
        /// MaxSize, Watermark, ImageIcon: three control bytes, then three bodies in the same order.
        /// </summary>
        public string GCode()
        {
            var pieces = new List<ICompactSerializable>
            {
                MaxSize,
                Watermark,
                ImageIcon
            };

            var bytes = new List<byte>();
            foreach (var piece in pieces)
            {
                bytes.Add(piece.GetControlByte());
            }


            foreach (var piece in pieces)
            {
                bytes.AddRange(piece.GetBytes());
            }

            return PseudoUrlEncode(System.Convert.ToBase64String(bytes.ToArray()));
        }

        #endregion

        #region Parse
        
        #region new implementation

        /// <summary>
        /// Returns a ThumbnailOptions; only iCode is HTML-decoded, and gCode is populated first.
        /// </summary>
        public static ThumbnailOptions ParseNew(string iCode, string gCode)
        {
            if (!string.IsNullOrEmpty(iCode))
            {
                iCode = System.Web.HttpUtility.HtmlDecode(iCode);
            }
            var thumbnailOptions = new ThumbnailOptions();
            PopulateFromCode(thumbnailOptions, "gCode", gCode);
            PopulateFromCode(thumbnailOptions, "iCode", iCode);
            return thumbnailOptions;
        }
        
        #endregion
        /// <summary>
        /// The result is a ThumbnailOptions whose iCode reader expects six control bytes, the sixth
        /// for ImageBorder. There is no outer catch, so any exception from decoding or Populate,
        /// such as FormatException on bad Base64, reaches the caller unchanged.
        /// </summary>
        public static ThumbnailOptions Parse(string iCode, string gCode)
        {
            if (!string.IsNullOrEmpty(iCode))
            {
                iCode = System.Web.HttpUtility.HtmlDecode(iCode);
            }
            if (!string.IsNullOrEmpty(gCode))
            {
                gCode = System.Web.HttpUtility.HtmlDecode(gCode);
            }
            var thumbnailOptions = new ThumbnailOptions();
            if (!string.IsNullOrEmpty(iCode))
            {
                var pieces = new Dictionary<ICompactSerializable, byte>();


                var bytes = EnumerateArray(System.Convert.FromBase64String(PseudoUrlDecode(System.Web.HttpUtility.UrlDecode(iCode))));
                pieces.Add(thumbnailOptions.Transform, ByteConverter.GetByte(bytes));
                pieces.Add(thumbnailOptions.CropRectangle, ByteConverter.GetByte(bytes));
                pieces.Add(thumbnailOptions.FullFrame, ByteConverter.GetByte(bytes));
                pieces.Add(thumbnailOptions.ImageText, ByteConverter.GetByte(bytes));
                pieces.Add(thumbnailOptions.Redeye, ByteConverter.GetByte(bytes));
                // ImageBorder's control byte is the sixth one, read before the id, so its body is
                // populated right after Redeye's.
                pieces.Add(thumbnailOptions.ImageBorder, ByteConverter.GetByte(bytes));

                thumbnailOptions.ImageId = ByteConverter.GetGuid(bytes);
                // Bodies are consumed from the shared enumerator in the order keys were added,
                // which relies on the dictionary enumerating in insertion order.
                foreach (var key in pieces)
                {
                    key.Key.Populate(key.Value, bytes);
                }
                // A failed read here is swallowed; earlier fields keep the values read, later ones
                // stay at defaults.
                try
                {
                    thumbnailOptions.Filter = (ImageFilter) ByteConverter.GetInt32(bytes);
                    thumbnailOptions.MaskUrl = ByteConverter.GetString(bytes);
                    thumbnailOptions.MaskAngle = ByteConverter.GetInt32(bytes);
                }
                catch (System.Exception)
                {
                    // broken link caused by an out of date browser trying to read the from underneath itself.
                }
            }
            // The gCode bytes get their own enumerator, independent of any iCode reading.
            if (!string.IsNullOrEmpty(gCode))
            {
                var pieces = new Dictionary<ICompactSerializable, byte>();
                var bytes = EnumerateArray(System.Convert.FromBase64String(PseudoUrlDecode(System.Web.HttpUtility.UrlDecode(gCode))));
                pieces.Add(thumbnailOptions.MaxSize, ByteConverter.GetByte(bytes));
                pieces.Add(thumbnailOptions.Watermark, ByteConverter.GetByte(bytes));
                pieces.Add(thumbnailOptions.ImageIcon, ByteConverter.GetByte(bytes));

                foreach (var key in pieces)
                {
                    key.Key.Populate(key.Value, bytes);
                }
            }
            return thumbnailOptions;
        }
        #endregion

        #region Calculated Fields

        /// <summary>
        /// Returns a new ThumbnailOptions, not this type, with the existing MaxSize set to the
        /// small thumbnail size.
        /// </summary>
        public static ThumbnailOptions Default
        {
            get
            {
                return new ThumbnailOptions
                {
                    MaxSize = {ThumbnailSize = ThumbnailSize.SmallThumb}
                };
            }
        }
        /// <summary>
        /// Empty resolved size; ThumbnailCoordinate then returns (0,0) for a normal source box.
        /// </summary>
        public bool IsZeroSize
        {
            get { return MaxSize.ActualSize.IsEmpty; }
        }
        #endregion

        #region Omrader 2007-06-26
        /// <summary>
        /// The iCode numbers run 1 to 10 with ImageBorder last; the gCode numbers below restart at
        /// 1.
        /// </summary>
        [CompactSerializableProperty(1, "iCode")]
        public System.Guid? ImageId { get; set; }

        [CompactSerializableProperty(2, "iCode")]
        public Transform Transform { get; set; }

        [CompactSerializableProperty(3, "iCode")]
        public Rectangle CropRectangle { get; set; }

        [CompactSerializableProperty(4, "iCode")]
        public FullFrame FullFrame { get; set; }

        [CompactSerializableProperty(5, "iCode")]
        public ImageText ImageText { get; set; }

        [CompactSerializableProperty(6, "iCode")]
        public RedeyePreview Redeye { get; set; }

        [CompactSerializableProperty(7, "iCode")]
        public ImageFilter Filter { get; set; }

        [CompactSerializableProperty(8, "iCode")]
        public string MaskUrl { get; set; }

        [CompactSerializableProperty(9, "iCode")]
        public int MaskAngle { get; set; }

        [CompactSerializableProperty(10, "iCode")]
        public ImageBorder ImageBorder { get; set; }

        [CompactSerializableProperty(1, "gCode")]
        public MaxSize MaxSize { get; set; }

        [CompactSerializableProperty(2, "gCode")]
        public Watermark Watermark { get; set; }

        [CompactSerializableProperty(3, "gCode")]
        public ImageIcon ImageIcon { get; set; }

        /// <summary>
        /// Not attributed and not written by ICode or GCode.
        /// </summary>
        public MountColor MountColor { get; set; }

        public bool IsCover { get; set; }

        public double PageRatio { get; set; }
        #endregion

        /// <summary>
        /// Example: box (0,0)-(200,100), rotation 180, AspectRatio 1, point (50,20). Rotation gives
        /// (150,80) in 200x100; the frame ratio 1 is under 2, so the height grows to 200 and Y
        /// shifts by 50 to (150,130). A 100x50 target (ratio 2) then scales by 50/200 to
        /// (37.5,32.5). An empty Transform returns (0,0).
        /// </summary>
        public System.Drawing.PointF ThumbnailCoordinate(Point originalCoordinate)
        {
            if (Transform.IsEmpty)
                return PointF.Empty;
            var originalSize = new SizeF(Transform.RightX - Transform.LeftX, Transform.RightY - Transform.LeftY);
            var coordinate = new PointF(originalCoordinate.X - Transform.LeftX, originalCoordinate.Y - Transform.LeftY);
            // 90 and 270 swap the box's width and height as well as moving the point; 180 only
            // mirrors the point; any other value is left as is.
            switch (Transform.Rotation)
            {
                case 90:
                    coordinate = new PointF(originalSize.Height - coordinate.Y, coordinate.X);
                    originalSize = new SizeF(originalSize.Height, originalSize.Width);
                    break;
                case 180:
                    coordinate = new PointF(originalSize.Width - coordinate.X, originalSize.Height - coordinate.Y);
                    break;
                case 270:
                    coordinate = new PointF(coordinate.Y, originalSize.Width - coordinate.X);
                    originalSize = new SizeF(originalSize.Height, originalSize.Width);
                    break;
            }

            var originalRatio = originalSize.Width / originalSize.Height;

            if (FullFrame.AspectRatio > 0)
            {
                // Landscape sources (ratio above 1) get a frame ratio of at least 1 and other
                // sources at most 1, whether AspectRatio is given as 2 or 0.5.
                var ratio = originalRatio > 1 ^ FullFrame.AspectRatio < 1 ? FullFrame.AspectRatio : 1 / FullFrame.AspectRatio;

                if (ratio > originalRatio)
                {
                    var width = originalSize.Height * ratio;
                    coordinate.X += (width - originalSize.Width) / 2;
                    originalSize.Width = width;
                }
                else
                {
                    // Frame narrower than the box: the height is grown and the point moved down by
                    // half the added height.
                    var height = originalSize.Width / ratio;
                    coordinate.Y += (height - originalSize.Height) / 2;
                    originalSize.Height = height;
                }
                originalRatio = originalSize.Width / originalSize.Height;
            }
            
            var maxSize = MaxSize.ActualSize;
            var maxRatio = (float)maxSize.Width / (float)maxSize.Height;
         
            // Scales by whichever target side binds first, keeping the box's aspect ratio.
            return maxRatio > originalRatio ? new System.Drawing.PointF(coordinate.X * maxSize.Height / originalSize.Height,
                                                                          coordinate.Y * maxSize.Height / originalSize.Height) : 
                                              new System.Drawing.PointF(coordinate.X * maxSize.Width / originalSize.Width,
                                                                          coordinate.Y * maxSize.Width / originalSize.Width);
        }
    }
}
