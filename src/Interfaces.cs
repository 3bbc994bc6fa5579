/*
 * Declares small contracts for receiving progress reports, being advanced by update calls, and
 * repainting a screen area with a matching background.
 */
using PoRoBa.gapiControls;
using System.Drawing;

namespace PoRoBa
{
    public interface IProgressReceiver
    {
        void receiveStatusReport(float percentageComplete, string currentTask);
    }

    public interface IAnimatable
    {
        void update();
    }
}

namespace PoRoBa.gapiControls
{
    public interface IRepaintable
    {
        void repaint(Rectangle thisArea);

        bool isStatic();

        GAPIimage getBackgroundFor(Rectangle rect);
    }
}
