/*
 * Keeps a public Page and its inner IPdfPage in step for the five page boxes: media, crop, bleed,
 * trim and art. At construction each box is copied in whichever direction has data. Later
 * property-change notifications copy the changed box from the public page to the inner one.
 */
using DevExpress.Docs.Core.Internal;
using DevExpress.Pdf;
using DevExpress.Pdf.Drawing.GDI;
using DevExpress.Pdf.Native.Bridge;

namespace DevExpress.Docs.Pdf.Internal {
    public class PageModel : IPropertyChangeListener {
        private readonly IPdfPage innerObject;
        private readonly Page publicObject;

        public IPdfPage InnerObject {
            get { return this.innerObject; }
        }
        public Page PublicObject {
            get { return this.publicObject; }
        }
        public PageModel(Page publicObject, IPdfPage innerObject) {
            this.publicObject = publicObject;
            this.innerObject = innerObject;
            this.SetupProperties();
        }
        /// <summary>
        /// The public value wins when it is non-empty; otherwise the inner page's box fills the
        /// public one. For example, a Page created with only MediaBox set pushes that box inward
        /// and receives the inner CropBox, BleedBox, TrimBox and ArtBox.
        /// </summary>
        void SetupProperties() {
            if (!this.publicObject.MediaBox.IsEmpty)
                this.innerObject.MediaBox = this.publicObject.MediaBox.ToPdfRectangle();
            else
                this.publicObject.MediaBox = this.innerObject.MediaBox.ToRectangleF();

            if (!this.publicObject.CropBox.IsEmpty)
                this.innerObject.CropBox = this.publicObject.CropBox.ToPdfRectangle();
            else
                this.publicObject.CropBox = this.innerObject.CropBox.ToRectangleF();

            if (!this.publicObject.BleedBox.IsEmpty)
                this.innerObject.BleedBox = this.publicObject.BleedBox.ToPdfRectangle();
            else
                this.publicObject.BleedBox = this.innerObject.BleedBox.ToRectangleF();

            if (!this.publicObject.TrimBox.IsEmpty)
                this.innerObject.TrimBox = this.publicObject.TrimBox.ToPdfRectangle();
            else
                this.publicObject.TrimBox = this.innerObject.TrimBox.ToRectangleF();

            if (!this.publicObject.ArtBox.IsEmpty)
                this.innerObject.ArtBox = this.publicObject.ArtBox.ToPdfRectangle();
            else
                this.publicObject.ArtBox = this.innerObject.ArtBox.ToRectangleF();
        }


        /// <summary>
        /// Only the five box names are handled, and each copies from public to inner. Any other
        /// property name is ignored, and the sender argument is not used.
        /// </summary>
        public void OnChange(object sender, string propertyName) {
            switch (propertyName) {
                case "MediaBox":
                    this.innerObject.MediaBox = this.publicObject.MediaBox.ToPdfRectangle();
                    break;
                case "CropBox":
                    this.innerObject.CropBox = this.publicObject.CropBox.ToPdfRectangle();
                    break;
                case "BleedBox":
                    this.innerObject.BleedBox = this.publicObject.BleedBox.ToPdfRectangle();
                    break;
                case "TrimBox":
                    this.innerObject.TrimBox = this.publicObject.TrimBox.ToPdfRectangle();
                    break;
                case "ArtBox":
                    this.innerObject.ArtBox = this.publicObject.ArtBox.ToPdfRectangle();
                    break;
            }
        }
    }
}
