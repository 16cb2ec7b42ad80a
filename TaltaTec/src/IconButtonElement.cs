/*
 * A borderless, transparent 40x40 button element shows only an image taken from the project
 * resources, switching between a pressed and a released picture. Each resource key is the base
 * icon name plus a suffix tag. Both images load lazily on first read and are cached in fields, and
 * the cache is dropped when the base name changes. Mouse down and up handlers route through
 * SetButtonState, which shows the pressed image only while the element is enabled.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Telerik.WinControls.UI;

namespace TaltaTec
{
    public sealed class IconButtonElement : RadButtonElement
    {
        #region fields
        /// <summary>
        /// Suffixes appended to the base name to build resource keys; with base "icon_clock_" the
        /// released image is "icon_clock_2" and the pressed one "icon_clock_1".
        /// </summary>
        private const String ButtonUpImageTag = "2";
        private const String ButtonDownImageTag = "1";

        private String baseIconResourceName;
        /// <summary>
        /// A null cache entry means not yet loaded or not found, so a missing resource is looked up
        /// again on every read.
        /// </summary>
        private Image upImage;
        private Image downImage;

        #endregion
        
        #region construction

        /// <summary>
        /// The base name may be null or empty; both images are then null and the button shows no
        /// picture.
        /// </summary>
        public IconButtonElement(String baseIconResourceName)
        {
            this.baseIconResourceName = baseIconResourceName;

            this.Size = new Size(40, 40);

            this.ImageAlignment =  ContentAlignment.MiddleCenter;

            this.ButtonFillElement.GradientStyle = Telerik.WinControls.GradientStyles.Solid;
            this.ButtonFillElement.BackColor = Color.Transparent;
            this.BorderElement.Visibility = Telerik.WinControls.ElementVisibility.Hidden;

            this.DisplayStyle = Telerik.WinControls.DisplayStyle.Image;

            this.TextImageRelation = TextImageRelation.ImageAboveText;

            // Runs last so the first image is resolved with the base name stored above.
            this.InitializeIconButton();
        }
        #endregion
        #region private properties

        private Image UpImage
        {
            get
            {
                // Without a base name any cached image is discarded as well.
                if (String.IsNullOrEmpty(BaseIconResourceName))
                {
                    upImage = null;
                    return null;
                }
                
                if (upImage == null)
                {
                    String resourceName = BaseIconResourceName + ButtonUpImageTag;

                    Object resource = Properties.Resources.ResourceManager.GetObject(resourceName);

                    // A resource that exists but is not an Image also yields null through the as
                    // cast.
                    upImage = resource != null ? resource as Image : null;
                }

                return upImage;
            }
        }

        private Image DownImage
        {
            get
            {
                if (String.IsNullOrEmpty(BaseIconResourceName))
                {
                    downImage = null;
                    return null;
                }

                if (downImage == null)
                {
                    String resourceName = BaseIconResourceName + ButtonDownImageTag;

                    Object resource = Properties.Resources.ResourceManager.GetObject(resourceName);

                    downImage = resource != null ? resource as Image : null;
                }

                return downImage;
            }
        }
        #endregion

        #region private methods

        private void InitializeIconButton()
        {
            // The handlers are attached once, from the constructor only, so they are never
            // duplicated.
            this.MouseDown += (sender, args) =>
            {
                this.SetButtonState(true);
            };

            this.MouseUp += (sender, args) =>
            {
                this.SetButtonState(false);
            };

            this.EnabledChanged += (sender, args) =>
            {
                this.SetButtonCursor();
            };

            this.SetButtonState(false);
            this.SetButtonCursor();
        }

        private void SetButtonCursor()
        {
        }

        private void SetButtonState(bool mouseDown)
        {
            // A disabled element keeps the released image even while the mouse is held down.
            this.Image = (this.Enabled && mouseDown) ? this.DownImage : this.UpImage;
        }
        #endregion
        #region public properties

        /// <summary>
        /// The new properties re-expose the base ones only to attach defaults equal to the
        /// constructor's values, so the designer skips serializing them when unchanged.
        /// </summary>
        [System.ComponentModel.DefaultValue(typeof(Size), "40, 40")]
        public new Size Size
        {
            get { return base.Size; }
            set { base.Size = value; }
        }

        [System.ComponentModel.DefaultValue(ContentAlignment.MiddleCenter)]
        public new ContentAlignment ImageAlignment
        {
            get { return base.ImageAlignment; }
            set { base.ImageAlignment = value; }
        }

        [System.ComponentModel.DefaultValue(Telerik.WinControls.DisplayStyle.Image)]
        public new Telerik.WinControls.DisplayStyle DisplayStyle
        {
            get { return base.DisplayStyle; }
            set { base.DisplayStyle = value; }
        }

        [System.ComponentModel.DefaultValue("icon_clock_")]
        public string BaseIconResourceName
        {
            get { return baseIconResourceName; }
            set
            {
                this.baseIconResourceName = value;

                // Clearing both caches makes the next read load images under the new name; the
                // button then falls back to the released image and redraws.
                upImage = downImage = null;

                this.SetButtonState(false);

                this.Invalidate();
            }
        }
        #endregion
    }
}
