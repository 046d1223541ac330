/*
 * Holds one thumbnail's settings and packs them into two compact strings. ICode carries the image
 * edits (id, transform, crop, frame, text, redeye, filter, mask, border) and GCode carries the
 * display settings (size, watermark, icon). Each writer emits the pieces' control bytes, then
 * their bodies, Base64-encodes the bytes and passes the text through PseudoUrlEncode. Parse undoes
 * this on a fresh instance, reading each code from one shared enumerator in write order, while the
 * New methods hand the attribute group names to inherited helpers. ThumbnailCoordinate maps a
 * source-image point into the scaled thumbnail.
 */
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Web;
using Mivolin.Thumbnails.CodeGeneration;

namespace Mivolin.Thumbnails
{
    [CompactSerializable]
    public class ThumbnailOptions : OptionsBase, IGCodeOptions
    {
        /// <summary>
        /// Every piece starts non-null with zero coordinates and a hidden watermark, because the
        /// writers call members on each piece and Parse populates these same objects in place.
        /// </summary>
        public ThumbnailOptions()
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
            // MaxWidth 95 and the White style only matter once Visibility changes, since a Never
            // watermark writes no body into gCode.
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
        /// Layout: control bytes for Transform, CropRectangle, FullFrame, ImageText and Redeye; the
        /// 16 bytes of ImageId; those five bodies in the same order; Filter as an int, MaskUrl,
        /// MaskAngle; then ImageBorder's control byte and body. Parse reads in exactly this order,
        /// so any change here must be made there too.
        /// </summary>
        public string ICode()
        {
            var pieces = new List<ICompactSerializable>
            {
                Transform,
                CropRectangle,
                FullFrame,
                ImageText,
                Redeye
            };

            var bytes = new List<byte>();
            foreach (var piece in pieces)
            {
                bytes.Add(piece.GetControlByte());
            }

            // A null id is written as the default Guid, so the 16 id bytes are present in every
            // code.
            bytes.AddRange(ImageId.GetValueOrDefault().ToByteArray());
            foreach (var piece in pieces)
            {
                bytes.AddRange(piece.GetBytes());
            }

            // These fields and ImageBorder follow the piece bodies; Parse reads them inside a try
            // so a code that stops before them still parses.
            bytes.AddRange(ByteConverter.GetBytes((int)Filter));
            bytes.AddRange(ByteConverter.GetBytes(MaskUrl));
            bytes.AddRange(ByteConverter.GetBytes(MaskAngle));
            bytes.Add(ImageBorder.GetControlByte());
            bytes.AddRange(ImageBorder.GetBytes());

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
        /// Three control bytes for MaxSize, Watermark and ImageIcon, then their bodies in that
        /// order, with no id or trailing fields.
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
        /// Only iCode is HTML-decoded here; gCode goes to PopulateFromCode as given, and the gCode
        /// group is applied before the iCode group.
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
        /// Either code may be null or empty, leaving that group at constructor defaults. Each
        /// non-empty code is HTML-decoded, URL-decoded, passed through PseudoUrlDecode and
        /// Base64-decoded, and every reader below advances the same enumerator.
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
            // Only ParseThumbnailOptionsException is rewrapped with both decoded codes for
            // context; others, such as the FormatException from bad Base64, propagate unchanged.
            try
            {
                if (!string.IsNullOrEmpty(iCode))
                {
                    var pieces = new Dictionary<ICompactSerializable, byte>();


                    var bytes = EnumerateArray(System.Convert.FromBase64String(PseudoUrlDecode(System.Web.HttpUtility.UrlDecode(iCode))));
                    pieces.Add(thumbnailOptions.Transform, ByteConverter.GetByte(bytes));
                    pieces.Add(thumbnailOptions.CropRectangle, ByteConverter.GetByte(bytes));
                    pieces.Add(thumbnailOptions.FullFrame, ByteConverter.GetByte(bytes));
                    pieces.Add(thumbnailOptions.ImageText, ByteConverter.GetByte(bytes));
                    pieces.Add(thumbnailOptions.Redeye, ByteConverter.GetByte(bytes));

                    // The id sits between the control bytes and the bodies, so it is read after
                    // all five control bytes and before any Populate.
                    thumbnailOptions.ImageId = ByteConverter.GetGuid(bytes);
                    // Each Populate consumes its own body from the shared enumerator, so the calls
                    // must run in write order; this depends on the dictionary enumerating in
                    // insertion order.
                    foreach (var key in pieces)
                    {
                        key.Key.Populate(key.Value, bytes);
                    }
                    // If a trailing read throws, fields already read keep their new values and the
                    // rest keep constructor defaults.
                    try
                    {
                        thumbnailOptions.Filter = (ImageFilter) ByteConverter.GetInt32(bytes);
                        thumbnailOptions.MaskUrl = ByteConverter.GetString(bytes);
                        thumbnailOptions.MaskAngle = ByteConverter.GetInt32(bytes);
                        var controlByte = ByteConverter.GetByte(bytes);
                        thumbnailOptions.ImageBorder.Populate(controlByte, bytes);
                    }
                    catch (System.Exception)
                    {
                        // broken link caused by an out of date browser trying to read the from underneath itself.
                    }
                }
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
            }
            catch (ParseThumbnailOptionsException ex)
            {
                throw new ParseThumbnailOptionsException(iCode, gCode, ex);
            }
            return thumbnailOptions;
        }
        #endregion

        #region Calculated Fields

        /// <summary>
        /// Builds a new instance on each access; the nested initializer sets ThumbnailSize on the
        /// MaxSize the constructor made instead of replacing it.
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
        public bool IsZeroSize
        {
            get { return MaxSize.ActualSize.IsEmpty; }
        }
        #endregion

        #region Omrader 2007-06-26
        /// <summary>
        /// Numbers 1 to 10 follow ICode's write order: id, the five pieces, Filter, MaskUrl,
        /// MaskAngle, ImageBorder; gCode numbering below restarts at 1.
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
        /// MountColor, IsCover and PageRatio carry no attribute and ICode and GCode do not write
        /// them, so Parse never restores them.
        /// </summary>
        public MountColor MountColor { get; set; }

        public bool IsCover { get; set; }

        public double PageRatio { get; set; }
        #endregion

        /// <summary>
        /// Shifts the point by the Transform's top-left, rotates it, pads to the FullFrame ratio,
        /// then scales to fit MaxSize.ActualSize; an empty Transform gives (0,0). Example: box
        /// (100,50)-(500,350), rotation 90, point (300,200): the offset gives (200,150) in 400x300,
        /// rotation gives (150,200) in 300x400 (ratio 0.75), and a 150x150 target (ratio 1) scales
        /// by 150/400 to (56.25,75).
        /// </summary>
        public System.Drawing.PointF ThumbnailCoordinate(Point originalCoordinate)
        {
            if (Transform.IsEmpty)
                return PointF.Empty;
            var originalSize = new SizeF(Transform.RightX - Transform.LeftX, Transform.RightY - Transform.LeftY);
            var coordinate = new PointF(originalCoordinate.X - Transform.LeftX, originalCoordinate.Y - Transform.LeftY);
            // Other rotation values leave the point unrotated; 90 and 270 also swap width and
            // height.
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
                // Relational operators bind tighter than ^, so this picks the frame ratio or its
                // inverse to match the image's orientation: 400x300 with AspectRatio 1.5 gives
                // 1.5, while 300x400 gives 1/1.5.
                var ratio = originalRatio > 1 ^ FullFrame.AspectRatio < 1 ? FullFrame.AspectRatio : 1 / FullFrame.AspectRatio;

                // The box is padded, never cropped: the short side grows to the frame ratio and
                // the point moves by half the padding, so 400x300 at 1.5 becomes 450 wide with X
                // shifted by 25.
                if (ratio > originalRatio)
                {
                    var width = originalSize.Height * ratio;
                    coordinate.X += (width - originalSize.Width) / 2;
                    originalSize.Width = width;
                }
                else
                {
                    var height = originalSize.Width / ratio;
                    coordinate.Y += (height - originalSize.Height) / 2;
                    originalSize.Height = height;
                }
                originalRatio = originalSize.Width / originalSize.Height;
            }
            
            // If either target dimension is zero, the branch chosen below multiplies by that zero
            // and, for a normal source box, returns (0,0).
            var maxSize = MaxSize.ActualSize;
            var maxRatio = (float)maxSize.Width / (float)maxSize.Height;
         
            // A target wider than the source is limited by height, so both axes scale by the
            // height ratio; otherwise they scale by the width ratio, keeping the aspect.
            return maxRatio > originalRatio ? new System.Drawing.PointF(coordinate.X * maxSize.Height / originalSize.Height,
                                                                          coordinate.Y * maxSize.Height / originalSize.Height) : 
                                              new System.Drawing.PointF(coordinate.X * maxSize.Width / originalSize.Width,
                                                                          coordinate.Y * maxSize.Width / originalSize.Width);
        }
    }
}
