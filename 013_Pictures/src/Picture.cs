using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace Pictures {
    /// <summary>Provides the ability to store an image and the properties of that image in a single object.</summary>
    public sealed class Picture : ICloneable, IDisposable {
        /// <summary>Defines the default horizontal and vertical resolution for the values assigned to Resolution.</summary>
        public const int DEFAULT_RESOLUTION = 96;
        
        private SizeF resolution = SizeF.Empty;
        private PropertyItem[] propertyItems;
        private Bitmap bitmap;
        private object tag;
        
        /// <summary>Gets or sets the horizontal and vertical resolution, in dots per inch, of the Bitmap.</summary>
        /// <value>The horizontal and vertical resolution, in dots per inch, of the Bitmap.</value>
        public SizeF Resolution {
            get {
                return this.resolution;
            }
            set {
                this.resolution = value;
            }
        }
        
        /// <summary>Gets or sets an array of PropertyItem, each indicating a property of the Bitmap.
        /// </summary>
        /// <value>An array of PropertyItem, each indicating a property of the Bitmap.
        /// </value>
        public PropertyItem[] PropertyItems {
            get {
                return this.propertyItems;
            }
            set {
                this.propertyItems = value;
            }
        }
        
        /// <summary>Gets or sets the image.
        /// </summary>
        /// <value>The image.
        /// </value>
        public Bitmap Bitmap {
            get {
                return this.bitmap;
            }
            set {
                // Assigning replaces only the reference; the previously held bitmap is not
                // disposed here.
                this.bitmap = value;
            }
        }
        
        /// <summary>Gets or sets an arbitrary object that can store custom information about this Picture object.
        /// </summary>
        /// <value>An arbitrary object that can store custom information about this Picture object.
        /// </value>
        public object Tag {
            get {
                return this.tag;
            }
            set {
                this.tag = value;
            }
        }
        
        /// <summary>Initializes an Picture object.</summary>
        public Picture() {
            // Overrides the field initializer with the same value as DEFAULT_RESOLUTION, so a new
            // Picture starts at 96 by 96 dots per inch.
            this.resolution = new SizeF(96, 96);
        }
        
        /// <summary>Creates a deep copy of the current Picture object.</summary>
        /// <returns>An object representing a deep copy of the current Picture object.</returns>
        public object Clone() {
            Picture picture = new Picture();
            if (this.bitmap != null) {
                // The copy gets its own bitmap, so disposing either Picture leaves the other's
                // image intact.
                picture.bitmap = this.bitmap.Clone() as Bitmap;
            }
            // SizeF is a value type, so this assignment copies it.
            picture.resolution = this.resolution;
            if (this.propertyItems != null) {
                // Array cloning is shallow: the new array is separate, but both Pictures refer to
                // the same PropertyItem objects.
                picture.PropertyItems = this.propertyItems.Clone() as PropertyItem[];
            }
            if (this.tag != null) {
                // A tag that implements ICloneable is copied through its own Clone; any other tag
                // is shared by reference between both Pictures.
                if (this.tag is ICloneable) {
                    picture.tag = (this.tag as ICloneable).Clone();
                } else {
                    picture.tag = this.tag;
                }
            }
            return picture;
        }
        
        /// <summary>Provides clean-up code for unmanaged shared resources.</summary>
        public void Dispose() {
            // Setting the field to null makes a second Dispose call do nothing. Only the bitmap is
            // released; property items and tag are kept.
            if (this.bitmap != null) {
                this.bitmap.Dispose();
                this.bitmap = null;
            }
        }
    }
}
