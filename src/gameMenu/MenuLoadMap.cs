/*
 * A loading-screen panel that loads the skin and then a map from a BinaryReader, drawing progress
 * each time the loaders report. startLoading registers itself as each loader's keepInformed
 * receiver around that load and sets status, which tells receiveStatusReport which label and band
 * to draw. After the map is in, it closes the reader, restarts animation, builds five cross-linked
 * selection menus and shows the briefing. The first report redraws the whole screen, and later
 * ones flush only a band.
 */
using System;
using PoRoBa.gapiControls;
using PoRoBa.gui;
using System.Drawing;
using System.IO;

namespace PoRoBa.gameMenu
{
    public class MenuLoadMap : BackgroundPanel, IProgressReceiver
    {
        private BinaryReader reader;
        private LoadingStatus status;
        private GAPIFont gFont;
        private BlendFunction statusTextBF;
        private BlendFunction progressTextBF;

        private GAPIimage loadingBar;
        private GAPIimage loadingBarProg;

        /// <summary>
        /// Set by startLoading and cleared after the first report, so only the first report flushes
        /// the full screen.
        /// </summary>
        private bool firstPaint;

        /// <summary>
        /// While status is nothing, progress reports are ignored.
        /// </summary>
        private enum LoadingStatus : byte { nothing=0, loadingSkin=1, loadingMap=2 };

        public MenuLoadMap(PoRoBa parent, BinaryReader reader)
        {
            image = (GAPIimage)RessourceManager.getRessource("Image:loadingScreen");
            poroba = parent;
            this.reader = reader;
            this.Bounds = new Rectangle(0, 0, Constants.SCREEN_PIXEL_H, Constants.SCREEN_PIXEL_V);
            gFont = (GAPIFont)RessourceManager.getRessource("Font:default");
            statusTextBF = BlendFunctions.darker;
            progressTextBF = BlendFunctions.solid;
            status = LoadingStatus.nothing;
            loadingBar = (GAPIimage)RessourceManager.getRessource("Image:loadingBar");
            loadingBarProg = (GAPIimage)RessourceManager.getRessource("Image:loadingBarProg");
        }
        /// <summary>
        /// percentageComplete is expected from 0 to 1 and maps onto the 240-pixel bar; 0.5 gives
        /// 120. Left of that point the bar image is drawn, and right of it a darkened mask is
        /// drawn.
        /// </summary>
        public void receiveStatusReport(float percentageComplete, string currentTask)
        {
            if(status==LoadingStatus.nothing)
                return;

            GAPIwrap.drawPic(image, 0, 0);

            String blub = "";
            ushort posY = 0;

            if (status == LoadingStatus.loadingSkin)
            {
                blub = "Loading skin";
                GAPIwrap.fillRectangleTransAdd(0, 0, 20, Constants.SCREEN_PIXEL_H, 30);
                // This centres the label in the 30-pixel band that starts at row 20; a text height
                // of 14 gives 20 + 8 = 28.
                posY = (ushort)(20 + ((30 - gFont.measureString(blub).Height) >> 1));
            }
            else if (status == LoadingStatus.loadingMap)
            {
                blub = "Loading Map";
                GAPIwrap.fillRectangleTransAdd(0, 0, 50, Constants.SCREEN_PIXEL_H, 30);
                posY = (ushort)(50 + ((30 - gFont.measureString(blub).Height) >> 1));
            }

            GAPIwrap.drawString(blub, gFont, GAPIcolor.White.Color, statusTextBF,
                20, posY, 220, 30);


            ushort percIntX=(ushort)(percentageComplete*240f);
            GAPIwrap.drawPic(loadingBar, 0, 135, true, new Rectangle(0,135,percIntX,30));
            GAPIwrap.drawMask(GAPIcolor.Black.Color, loadingBar, 0, 135, BlendFunctions.darker,
                                new Rectangle(percIntX,135,240-percIntX,30));

            GAPIwrap.drawPic(loadingBarProg, percIntX, 133, true);

            String tmp = gFont.restructText(currentTask, 200, false);
            // The wrapped text is centred horizontally on the screen.
            ushort posX = (ushort)((Constants.SCREEN_PIXEL_H - (gFont.measureString(tmp).Width)) >> 1);

            // Drawing the text in white one pixel left and right, then in black on top, gives it a
            // white outline at the sides.
            GAPIwrap.drawString(tmp, gFont, GAPIcolor.White.Color, BlendFunctions.solid, (ushort)(posX-1), 167, 200, 100);
            GAPIwrap.drawString(tmp, gFont, GAPIcolor.White.Color, BlendFunctions.solid, (ushort)(posX+1), 167, 200, 100);
            GAPIwrap.drawString(tmp, gFont, GAPIcolor.Black.Color, BlendFunctions.solid, posX, 167, 200, 100);

            if(firstPaint)
                GAPIwrap.drawingDone();
            else
                GAPIwrap.drawingDone(new Rectangle(0,20,Constants.SCREEN_PIXEL_H,185));
            firstPaint = false;
        }

        public void startLoading()
        {
            Animator.stopAllAnimations();
            firstPaint = true;
            // The receiver and status are set before each load so its reports are drawn under the
            // right label. Afterwards the receiver is cleared so later reports from that loader no
            // longer reach this panel.
            SkinLoader.keepInformed = this;
            status=LoadingStatus.loadingSkin;
            SkinLoader.loadSkin(Loader.getGameRootDirectory() + "defaultRaw565.skn");
            SkinLoader.keepInformed = null;

            status=LoadingStatus.loadingMap;
            Loader.keepInformed = this;
            // The loaded map replaces the campaign's ActiveMap; the reader is closed only after
            // loadMap returns.
            poroba.getCampaign().ActiveMap = Loader.loadMap(reader);
            Loader.keepInformed = null;
            reader.Close();

            Animator.startAnimator();
            Animator.animateMe(poroba,2,true);

            MenuCharakterSelect csm=new MenuCharakterSelect(poroba);
            MenuActionSelect asm=new MenuActionSelect(poroba);
            MenuItemSelect ism=new MenuItemSelect(poroba);
            MenuAbilitySelect abm=new MenuAbilitySelect(poroba);
            MenuTalentSelect tsm=new MenuTalentSelect(poroba);

            // Each of the five menus holds a reference to the other four, so a menu added here has
            // to be wired into every one of them.
            csm.ActionSelectMenu = asm;
            csm.ItemSelectMenu = ism;
            csm.AbilitySelectMenu = abm;
            csm.TalentSelectMenu = tsm;
            asm.CharakterSelectMenu = csm;
            asm.ItemSelectMenu = ism;
            asm.AbilitySelectMenu = abm;
            asm.TalentSelectMenu = tsm;
            ism.CharakterSelectMenu = csm;
            ism.ActionSelectMenu = asm;
            ism.AbilitySelectMenu = abm;
            ism.TalentSelectMenu = tsm;
            abm.CharakterSelectMenu = csm;
            abm.ActionSelectMenu = asm;
            abm.ItemSelectMenu = ism;
            abm.TalentSelectMenu = tsm;
            tsm.CharakterSelectMenu = csm;
            tsm.ActionSelectMenu = asm;
            tsm.ItemSelectMenu = ism;
            tsm.AbilitySelectMenu = abm;

            poroba.setCurrentMenu(
                new MenuBriefing(poroba, poroba.getCampaign().ActiveMap.getBriefing(), null, csm, false));
        }
    }
}
