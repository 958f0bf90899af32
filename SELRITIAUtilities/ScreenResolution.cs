/*
 * Picks fixed screen offsets for the main window and the bus, processor, memory and cooling
 * palettes from the primary monitor's size. The static constructor, run once before any property
 * is first read, records width and height and then calls each Initialize method. Each one chooses
 * between a large-screen and a small-screen pair with the same test: width at least 1280 and
 * height at least 1024. The values then stay fixed for the life of the process.
 */
using System;

namespace Intel.SELRITIA.Utilities
{
    public static class ScreenResolution
    {
        public static int MainScreenLeft { get; private set; }
        public static int MainScreenTop { get; private set; }

        public static int BusLeft { get; private set; }
        public static int BusTop { get; private set; }

        public static int ProcLeft { get; private set; }
        public static int ProcTop { get; private set; }

        public static int MemoryLeft { get; private set; }
        public static int MemoryTop { get; private set; }

        public static int CoolingLeft { get; private set; }
        public static int CoolingTop { get; private set; }

        /// <summary>
        /// Private; hold the primary monitor size, or -1 when reading it threw.
        /// </summary>
        static int ScreenWidth { get; set; }
        static int ScreenHeight { get; set; }
        static ScreenResolution()
        {
            // Obtain the current screen size/resolution
            try
            {
                // Width and height are read in separate try blocks, so a failure on one still
                // leaves the other value read.
                ScreenWidth = System.Windows.Forms.SystemInformation.PrimaryMonitorSize.Width;
            }
            catch (Exception ex)
            {
                // -1 fails the large-screen test, so a failed read falls back to the small-screen
                // offsets.
                ScreenWidth = -1;
                Intel.SELRITIA.Logging.LoggingManager.Post(Logging.AlertType.Critical, Utilities.Resource.Error, ex);
            }

            try
            {
                ScreenHeight = System.Windows.Forms.SystemInformation.PrimaryMonitorSize.Height;
            }
            catch (Exception ex)
            {
                ScreenHeight = -1;
                Intel.SELRITIA.Logging.LoggingManager.Post(Logging.AlertType.Critical, Utilities.Resource.Error, ex);
            }

            // These calls read ScreenWidth and ScreenHeight, so they must come after both reads
            // above.
            InitializeMainScreenPosition();
            InitializeBusPalettePosition();
            InitializeProcessorPalettePosition();
            InitializeMemoryPalettePosition();
            InitializeCoolingPalettePosition();
        }

        /// <summary>
        /// Initializes the offset position (top and left) of the main screen based on the current screen resolution
        /// </summary>
        private static void InitializeMainScreenPosition()
        {
            // Both bounds must hold: 1920×1080 takes the large branch, while 1280×800 or 1366×768
            // takes the small one even though one side passes.
            if (ScreenWidth >= 1280 && ScreenHeight >= 1024 /*larger scrren sizes*/)
            {
                MainScreenLeft = 150;
            }
            else /*smaller screen sizes*/
            {
                MainScreenLeft = 35;
            }

            if (ScreenWidth >= 1280 && ScreenHeight >= 1024 /*larger scrren sizes*/)
            {
                MainScreenTop = 250;
            }
            else /*smaller screen sizes*/
            {
                MainScreenTop = 18;
            }
        }

        /// <summary>
        /// Same test as the main screen; the large pair is (615, -170) and the small pair (-37,
        /// 325), negative values being passed on as given.
        /// </summary>
        private static void InitializeBusPalettePosition()
        {
            if (ScreenWidth >= 1280 && ScreenHeight >= 1024 /*larger scrren sizes*/)
            {
                BusLeft = 615;
            }
            else /*smaller screen sizes*/
            {
                BusLeft = -37;
            }

            if (ScreenWidth >= 1280 && ScreenHeight >= 1024 /*larger scrren sizes*/)
            {
                BusTop = -170;
            }
            else /*smaller screen sizes*/
            {
                BusTop = 325;
            }
        }

        /// <summary>
        /// Like the bus palette, the processor, memory and cooling methods set Left and Top from
        /// one shared test, so a screen gets all large-screen values together and never a mix.
        /// </summary>
        private static void InitializeProcessorPalettePosition()
        {
            if (ScreenWidth >= 1280 && ScreenHeight >= 1024 /*larger scrren sizes*/)
            {
                ProcLeft = 150;
            }
            else /*smaller screen sizes*/
            {
                ProcLeft = 187;
            }

            if (ScreenWidth >= 1280 && ScreenHeight >= 1024 /*larger scrren sizes*/)
            {
                ProcTop = -193;
            }
            else /*smaller screen sizes*/
            {
                ProcTop = 342;
            }
        }

        private static void InitializeMemoryPalettePosition()
        {
            if (ScreenWidth >= 1280 && ScreenHeight >= 1024 /*larger scrren sizes*/)
            {
                MemoryLeft = 565;
            }
            else /*smaller screen screens*/
            {
                MemoryLeft = 643;
            }

            if (ScreenWidth >= 1280 && ScreenHeight >= 1024 /*larger scrren sizes*/)
            {
                MemoryTop = 360;
            }
            else /*smaller screen screens*/
            {
                MemoryTop = 335;
            }
        }

        private static void InitializeCoolingPalettePosition()
        {
            if (ScreenWidth >= 1280 && ScreenHeight >= 1024 /*larger scrren sizes*/)
            {
                CoolingLeft = 125;
            }
            else /*smaller screen screens*/
            {
                CoolingLeft = 380;
            }

            if (ScreenWidth >= 1280 && ScreenHeight >= 1024 /*larger scrren sizes*/)
            {
                CoolingTop = 361;
            }
            else /*smaller screen screens*/
            {
                CoolingTop = 335;
            }
        }
    }
}
