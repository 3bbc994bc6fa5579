/*
 * Declares parameterless event delegates for control notifications, and BlendFunction, which
 * combines a source and a target 16-bit colour value into one.
 */
using System;

namespace PoRoBa.gapiControls
{
    public delegate void AllTextShownHandler();
    public delegate void PressedChangedHandler();
    public delegate void ScrolledHandler();
    public delegate void ScrollingFinishedHandler();
    public delegate void StarsChangedHandler();
    public delegate void IndexChangedHandler();
}

namespace PoRoBa
{
    public delegate UInt16 BlendFunction(UInt16 sourceRGB, UInt16 targetRGB);
}
