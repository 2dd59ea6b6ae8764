using UnityEngine;

namespace GarnoNo
{
    /// <summary>
    /// Screen touches from mouse button 0, each flag true for the current frame only. Worked out
    /// lazily once per frame, so it runs whatever the time scale; the press position is recorded
    /// because the game reads ScreenTouchDown every frame.
    /// </summary>
    public static class InputManager
    {
        private static int lastFrame = -1;
        private static bool upFlick;
        private static bool downFlick;
        private static bool screenTouchDown;
        private static Vector3 pressPosition;

        public static bool UpFlick
        {
            get
            {
                Refresh();
                return upFlick;
            }
        }

        public static bool DownFlick
        {
            get
            {
                Refresh();
                return downFlick;
            }
        }

        public static bool ScreenTouchDown
        {
            get
            {
                Refresh();
                return screenTouchDown;
            }
        }

        /// <summary>
        /// A flick is a release whose vertical travel since the press is over a tenth of the screen
        /// height and larger than its horizontal travel; up means y grew.
        /// </summary>
        private static void Refresh()
        {
            if (lastFrame == Time.frameCount)
            {
                return;
            }

            lastFrame = Time.frameCount;
            screenTouchDown = Input.GetMouseButtonDown(0);
            if (screenTouchDown)
            {
                pressPosition = Input.mousePosition;
            }

            upFlick = false;
            downFlick = false;
            if (Input.GetMouseButtonUp(0))
            {
                Vector3 travel = Input.mousePosition - pressPosition;
                if (Mathf.Abs(travel.y) > Screen.height * 0.1f && Mathf.Abs(travel.y) > Mathf.Abs(travel.x))
                {
                    upFlick = travel.y > 0;
                    downFlick = travel.y < 0;
                }
            }
        }
    }
}
