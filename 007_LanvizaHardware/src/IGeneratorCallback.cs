/*
 * Receives a generator's live readings: voltage, mAs, current and exposure time, prep and exposure
 * activity, AEC and its left, center and right fields, the focal setting, and plain or latched
 * errors.
 */
namespace Lanviza.Hardware
{
    public interface IGeneratorCallback
    {
        void OnVoltageChanged(float voltage);

        void OnMasChanged(float mas);

        void OnCurrentChanged(float ma);

        void OnExposureTimeChanged(float exposureTime);

        void OnPrepChanged(bool isActive);

        void OnExposureChanged(bool isActive);

        void OnError(string error);

        void OnLatchedError(string error);

        void OnAecChanged(bool value);

        void OnAecFieldChanged(bool left, bool center, bool right);

        void OnFocalChanged(bool value);
    }
}
