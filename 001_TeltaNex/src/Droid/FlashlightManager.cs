/*
 * Turns the first camera's torch off, on, or blinking, and stores the chosen state in
 * HomeViewModel, where GetFlashlightState reads it back. A blink runs as a Device timer that flips
 * the torch every 250 ms. Each SetFlashlightState call raises a generation counter. A running
 * timer compares the counter with the value it captured, and at its next tick after a change it
 * stops without touching the torch again.
 */
using System;
using Android.Content;
using Android.Hardware.Camera2;
using TeltaNex.Droid;
using TeltaNex.Interfaces;
using TeltaNex.ViewModel;
using Xamarin.Forms;

[assembly: Dependency(typeof(FlashlightManager))]
namespace TeltaNex.Droid
{
    /// <summary>
    /// Drives the camera torch: off, steady, or blinking on a timer until another state is set.
    /// </summary>
    public class FlashlightManager : IFlashlightManager
    {
        private const int BlinkIntervalMilliseconds = 250;

        // Each new state ends the blink timer of the one before
        private int stateGeneration = 0;

        public void SetFlashlightState(FlashlightState flashlightState)
        {
            // This has to come before the switch so that an earlier blink timer sees the change on
            // its next tick, at most 250 ms later.
            stateGeneration++;
            HomeViewModel.CurrentFlashlightState = flashlightState;

            switch (flashlightState)
            {
                case FlashlightState.Off:
                    SetTorch(false);
                    break;
                case FlashlightState.Torch:
                    SetTorch(true);
                    break;
                case FlashlightState.Blink:
                    int generation = stateGeneration;
                    bool torchOn = true;
                    SetTorch(torchOn);
                    Device.StartTimer(TimeSpan.FromMilliseconds(BlinkIntervalMilliseconds), () =>
                    {
                        if (generation != stateGeneration)
                        {
                            return false;
                        }

                        torchOn = !torchOn;
                        SetTorch(torchOn);
                        return true;
                    });
                    break;
            }
        }

        public FlashlightState GetFlashlightState()
        {
            return HomeViewModel.CurrentFlashlightState;
        }

        private void SetTorch(bool on)
        {
            var cameraManager = (CameraManager)MainActivity.Instance.GetSystemService(Context.CameraService);
            // Switches the torch of the first id that CameraManager lists, fetching the service
            // from MainActivity.Instance again on every call.
            cameraManager.SetTorchMode(cameraManager.GetCameraIdList()[0], on);
        }
    }
}
