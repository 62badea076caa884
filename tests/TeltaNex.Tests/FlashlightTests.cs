/*
 * Checks the light tools on the start screen. Each test taps a button, then reads the device state
 * (torch on or off, blinking, screen brightness) with the device command and the button's label
 * with the screen command. After stopping a blink, the tests wait 600 ms before reading the torch.
 */
using Xunit;

namespace TeltaNex.Tests
{
    public class FlashlightTests
    {
        [Fact]
        public void FlashlightButtonTurnsTheTorchOnAndOff()
        {
            using (var phone = new Phone())
            {
                phone.Do("tap FlashlightButton");
                // Carriage returns are removed so the trailing line break matches on either line
                // ending. The torch line comes first in the device output.
                Assert.StartsWith("torch: on\n", phone.Do("device").Replace("\r", ""));
                Assert.Contains("Button #FlashlightButton \"Light off\"", phone.Do("screen"));

                phone.Do("tap FlashlightButton");
                Assert.StartsWith("torch: off\n", phone.Do("device").Replace("\r", ""));
                Assert.Contains("Button #FlashlightButton \"Light on\"", phone.Do("screen"));
            }
        }

        [Fact]
        public void BlinkButtonBlinksUntilTappedAgainOrTheLightIsChosen()
        {
            using (var phone = new Phone())
            {
                phone.Do("tap FlashBlinkButton");
                Assert.Contains("(blinking)", phone.Do("device"));
                Assert.Contains("Button #FlashBlinkButton \"Stop blinking\"", phone.Do("screen"));

                phone.Do("tap FlashBlinkButton");
                // The wait lets the blinking end before the torch state is read.
                phone.Do("wait 600");
                Assert.StartsWith("torch: off\n", phone.Do("device").Replace("\r", ""));
                Assert.Contains("Button #FlashBlinkButton \"Start blinking\"", phone.Do("screen"));

                // The light button while blinking stops the blink and lights the torch
                phone.Do("tap FlashBlinkButton");
                phone.Do("tap FlashlightButton");
                phone.Do("wait 600");
                Assert.StartsWith("torch: on\n", phone.Do("device").Replace("\r", ""));
                var screen = phone.Do("screen");
                Assert.Contains("Button #FlashlightButton \"Light off\"", screen);
                Assert.Contains("Button #FlashBlinkButton \"Start blinking\"", screen);
            }
        }

        [Fact]
        public void DimScreenButtonDimsAndRestoresTheBrightness()
        {
            using (var phone = new Phone())
            {
                phone.Do("tap DimScreenButton");
                // Dimming sets the window brightness to 0.1.
                Assert.Contains("brightness: 0.1\n", phone.Do("device").Replace("\r", ""));
                Assert.Contains("Button #DimScreenButton \"Restore brightness\"", phone.Do("screen"));

                phone.Do("tap DimScreenButton");
                // Restoring sets -1, which on Android means the window follows the system
                // brightness again.
                Assert.Contains("brightness: -1\n", phone.Do("device").Replace("\r", ""));
                Assert.Contains("Button #DimScreenButton \"Dim screen\"", phone.Do("screen"));
            }
        }
    }
}
