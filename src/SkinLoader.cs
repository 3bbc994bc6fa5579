/*
 * Keeps one skin in static storage shared by the whole program: 49 images, 4 fonts, 4 colours and
 * four slot-name strings. The public loadSkin(path) reads a skin file through the private stream
 * overload. Any failure there, a version mismatch included, loads the skin embedded in the
 * assembly instead. Every getter loads that embedded skin first if nothing is loaded yet, so
 * calling loadSkin(path) before any getter avoids reading the default first.
 */
using System;
using System.IO;
using System.Reflection;

namespace PoRoBa
{
    public class SkinLoader
    {
        private static bool loaded = false;
        private static GAPIimage[] skinPix = new GAPIimage[49];
        private static GAPIFont[] skinFonts = new GAPIFont[4];
        private static GAPIcolor[] skinColors = new GAPIcolor[4];
        private static string skinPath;

        /// <summary>
        /// Optional receiver of progress reports while a skin is read; when it is null, no progress
        /// is reported.
        /// </summary>
        public static IProgressReceiver keepInformed = null;

        private static string slotNameHelmet;
        private static string slotNameShield;
        private static string slotNameWeapon;
        private static string slotNameArmor;

        public static bool loadSkin(string path)
        {
            // A repeat call for the path that is already loaded returns true without reading
            // again.
            if (loaded && path.Equals(skinPath)) return true;
            Stream loadStream = null;
            try
            {
                skinPath = path;
                loadStream = File.OpenRead(path);
                // Cleared before reading, so it ends up true only when the stream passes the
                // version check and is read to the end.
                loaded = false;
                loadSkin(loadStream);
                if (!loaded) throw new IOException("wrong skin version: " + path);
                return true;
            }
            catch
            {
                // Any failure, a wrong version too, falls back to the embedded default skin and
                // returns false.
                skinPath = null;
                loadSkin(Assembly.GetExecutingAssembly().GetManifestResourceStream(Constants.DEFAULT_SKIN));
                return false;
            }
            finally
            {
                if (loadStream != null) loadStream.Close();
            }
        }

        private static void loadSkin(Stream loadStream)
        {
            BinaryReader br = new BinaryReader(loadStream);
            // Stream layout: one version byte, the images, fonts and colours in enum order, then
            // the helmet, shield, weapon and armor slot names as strings. On a version mismatch
            // this returns with loaded still false.
            if (br.ReadByte() != Constants.SKIN_VERSION_NUMBER) return;
            for (int i = 0; i < skinPix.Length; i++)
            {
                if (keepInformed != null)
                {
                    // Image progress is i divided by 57 (49+4+4), e.g. image 10 reports about
                    // 0.18; fonts and colours report a fixed 0.95 and 0.98.
                    keepInformed.receiveStatusReport((float)i / (float)(skinPix.Length + skinFonts.Length + skinColors.Length), "Skin-Element " + (enmSkinImage)i);
                }
                skinPix[i] = new GAPIimage(br);
            }
            for (int i = 0; i < skinFonts.Length; i++)
            {
                if (keepInformed != null)
                {
                    keepInformed.receiveStatusReport(0.95F, "Skin-Fonts: " + (enmSkinFont)i);
                }
                skinFonts[i] = new GAPIFont(br);
            }
            for (int i = 0; i < skinColors.Length; i++)
            {
                if (keepInformed != null)
                {
                    keepInformed.receiveStatusReport(0.98F, "Skin-Colors: " + (enmSkinColor)i);
                }
                skinColors[i] = new GAPIcolor(br);
            }

            //slotNames
            slotNameHelmet = br.ReadString();
            slotNameShield = br.ReadString();
            slotNameWeapon = br.ReadString();
            slotNameArmor = br.ReadString();

            loaded = true;
            // Closing the BinaryReader also closes the stream it wraps.
            br.Close();
        }

        #region get-methods

        public static string getSlotNameHelmet()
        {
            // The first getter called while no skin is loaded reads the embedded default skin.
            if (!loaded) loadSkin(Assembly.GetExecutingAssembly().GetManifestResourceStream(Constants.DEFAULT_SKIN));
            return slotNameHelmet;
        }
        public static string getSlotNameShield()
        {
            if (!loaded) loadSkin(Assembly.GetExecutingAssembly().GetManifestResourceStream(Constants.DEFAULT_SKIN));
            return slotNameShield;
        }
        public static string getSlotNameWeapon()
        {
            if (!loaded) loadSkin(Assembly.GetExecutingAssembly().GetManifestResourceStream(Constants.DEFAULT_SKIN));
            return slotNameWeapon;
        }
        public static string getSlotNameArmor()
        {
            if (!loaded) loadSkin(Assembly.GetExecutingAssembly().GetManifestResourceStream(Constants.DEFAULT_SKIN));
            return slotNameArmor;
        }

        public static GAPIimage getPic(enmSkinImage whichOne)
        {
            if (!loaded) loadSkin(Assembly.GetExecutingAssembly().GetManifestResourceStream(Constants.DEFAULT_SKIN));
            // The enum value is used directly as the array index, so it must be below the array
            // length.
            return skinPix[(int)whichOne];
        }
        public static GAPIFont getFont(enmSkinFont whichOne)
        {
            if (!loaded) loadSkin(Assembly.GetExecutingAssembly().GetManifestResourceStream(Constants.DEFAULT_SKIN));
            return skinFonts[(int)whichOne];
        }

        public static GAPIcolor getColor(enmSkinColor whichOne)
        {
            if (!loaded) loadSkin(Assembly.GetExecutingAssembly().GetManifestResourceStream(Constants.DEFAULT_SKIN));
            return skinColors[(int)whichOne];
        }
        #endregion
    }
}
