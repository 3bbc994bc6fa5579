/*
 * Shows a map event's small picture, a frame and a description text inside a fixed area of a
 * GameInputPanel. setInfo scales the event image to 30 by 30 and passes the description to a child
 * text box. Each paint has the owning panel redraw the area, then draws the picture with a gray
 * frame and the text frame, or a gray filled square when no event is set, and finally a border.
 * Repaint and background requests are passed on to the owning panel.
 */
using System.Drawing;
using PoRoBa;
using PoRoBa.gapiControls;


namespace PoRoBa.gui
{
    public class InfoBoxMapEvent : GapiControl, IRepaintable
    {
        private GameInputPanel daddy;
        private GAPIFont gFont;
        private MapEvent mapEvent;
        /// <summary>
        /// In screen coordinates, two pixels inside the panel's top-left corner at (62, 252).
        /// </summary>
        private Coordinate mePicPosition = new Coordinate(64, 254);
        private GAPIimage mePic;
        
        /// <summary>
        /// In screen coordinates, beside the 30-pixel picture, framing the description box.
        /// </summary>
        private Rectangle textFrame = new Rectangle(96, 254, 110, 63);
        private GapiTextBox descriptionBox;

        public InfoBoxMapEvent(GameInputPanel daddy)
        {
            this.daddy = daddy;
            gFont = SkinLoader.getFont(enmSkinFont.smallFont);
            // The relative and screen rectangles differ only by 240 in y, so the owning panel sits
            // at screen y 240 with x 0.
            this.Bounds = new Rectangle(62, 12, 146, 67);
            absoluteBounds = new Rectangle(62, 252, 146, 67);

            descriptionBox = new GapiTextBox(
                new Rectangle(36, 2, 106, 61),
                new Rectangle(98, 255, 106, 61));
            descriptionBox.DrawTextCentered = false;
            descriptionBox.TextFont = SkinLoader.getFont(enmSkinFont.smallFont);
            descriptionBox.HasBorder = false;
            descriptionBox.UseBackColor = false;
            descriptionBox.TextBlendFunction = BlendFunctions.solid;
            descriptionBox.Parent = this;
        }

        public void setInfo(MapEvent nuMapEvent)
        {
            this.mapEvent = nuMapEvent;
            // The event must not be null, because its image is read here. The null branch in
            // paintMe only covers the time before the first call.
            this.mePic = nuMapEvent.Image.getResizedImage(30, 30);
            descriptionBox.setText(this.mapEvent.Description);            
        }
        
        protected override void paintMe()
        {
            // The owning panel must restore the area first, because the picture and frames are
            // drawn over whatever is currently there.
            this.daddy.repaint(this.absoluteBounds);

            if (this.mapEvent != null)
            {
                //mePic
                GAPIwrap.drawPic(this.mePic, (ushort)this.mePicPosition.X, (ushort)this.mePicPosition.Y, true);
                GAPIwrap.drawRectangle(GAPIcolor.Gray.Color, (ushort)this.mePicPosition.X, (ushort)this.mePicPosition.Y, 30, 30);

                // rectangle for description

                GAPIwrap.drawRectangle(GAPIcolor.Gray.Color, this.textFrame);
            }
            else
            {
                // With no event set, a gray square fills the picture slot.
                GAPIwrap.fillRectangleTransAdd(GAPIcolor.Gray.Color, (ushort)this.mePicPosition.X, (ushort)this.mePicPosition.Y, 30, 30);
            }
            GAPIwrap.drawRectangle(GAPIcolor.Gray.Color, this.absoluteBounds);


        }
        public void repaint(Rectangle thisArea)
        {
            this.daddy.repaint(thisArea);
        }

        public bool isStatic()
        {
            return true;
        }

        public GAPIimage getBackgroundFor(Rectangle rect)
        {
            // Because isStatic returns true, the description box may keep the backdrop it gets
            // from here.
            return this.daddy.getBackgroundFor(rect);
        }
    }
}
