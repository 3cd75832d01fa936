/*
 * Contract for a parameters panel that is filled from an instrument on the frame and can be shown
 * or hidden.
 */
namespace ThermoAppDekstop.Panels.Home.Parametrs
{
    public interface IParametrsForm
    {
        void SetParametrs(InstrumentsOnFrame.IInstrumentOnFrame InstrumentOnFrame);
        void ShowHide(bool? Show=null);
        bool IsParametrsVisible{ get; set; }
    }
}
