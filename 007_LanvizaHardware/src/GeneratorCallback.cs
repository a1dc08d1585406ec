/*
 * Relays generator notifications to .NET events: each On method raises the event of the same kind
 * with the arguments it received, and does nothing when no handler is subscribed. The only state
 * is the subscriber lists, so one incoming notification can reach any number of listeners.
 */
using System;

namespace Lanviza.Hardware
{
    public class GeneratorCallback : IGeneratorCallback
    {
        public void OnVoltageChanged(float voltage)
        {
            // The null-conditional invoke reads the delegate once, so a handler unsubscribing on
            // another thread between the check and the call cannot cause a NullReferenceException.
            this.VoltageChanged?.Invoke(voltage);
        }

        public event Action<float> VoltageChanged;

        public void OnMasChanged(float mas)
        {
            this.MasChanged?.Invoke(mas);
        }

        public event Action<float> MasChanged;

        public void OnCurrentChanged(float ma)
        {
            this.CurrentChanged?.Invoke(ma);
        }

        public event Action<float> CurrentChanged;

        public void OnExposureTimeChanged(float exposureTime)
        {
            this.ExposureTimeChanged?.Invoke(exposureTime);
        }

        public event Action<float> ExposureTimeChanged;

        public void OnPrepChanged(bool isActive)
        {
            this.PrepChanged?.Invoke(isActive);
        }

        public event Action<bool> PrepChanged;

        public void OnExposureChanged(bool isActive)
        {
            this.ExposureChanged?.Invoke(isActive);
        }

        public event Action<bool> ExposureChanged;

        public void OnError(string error)
        {
            this.Error?.Invoke(error);
        }

        public event Action<string> Error;

        public void OnLatchedError(string error)
        {
            this.LatchedError?.Invoke(error);
        }

        public event Action<string> LatchedError;

        public void OnAecChanged(bool value)
        {
            this.AecChanged?.Invoke(value);
        }

        public event Action<bool> AecChanged;

        /// <summary>
        /// The three field flags arrive in one call, so listeners always see left, center and right
        /// as one matching set.
        /// </summary>
        public void OnAecFieldChanged(bool left, bool center, bool right)
        {
            this.AecFieldChanged?.Invoke(left, center, right);
        }

        public event Action<bool, bool, bool> AecFieldChanged;

        public void OnFocalChanged(bool value)
        {
            this.FocalChanged?.Invoke(value);
        }

        public event Action<bool> FocalChanged;
    }
}
