/*
 * Each curve scales the span (end - start) by a shaped fraction of progress, so every one returns
 * start at value 0 and end at value 1. Callers such as FloorMarketHandler pass elapsed time
 * divided by duration.
 */
using System;

namespace GarnoNo
{
    /// <summary>
    /// Easing curves from start to end over value 0..1. Nothing is clamped: the back curves overshoot
    /// and values slightly above 1 are accepted.
    /// </summary>
    public static class Ease
    {
        private const float HalfPi = MathF.PI / 2f;
        /// <summary>
        /// Overshoot of the back curves: EaseInBack at value 0.5 gives 0.25 * (2.70158 * 0.5 -
        /// 1.70158) ≈ -0.088, about 9% of the span before start.
        /// </summary>
        private const float Back = 1.70158f;

        public static float Linear(float start, float end, float value)
        {
            return start + (end - start) * value;
        }

        public static float EaseInSine(float start, float end, float value)
        {
            return end - (end - start) * MathF.Cos(value * HalfPi);
        }

        public static float EaseOutSine(float start, float end, float value)
        {
            return start + (end - start) * MathF.Sin(value * HalfPi);
        }

        public static float EaseInOutSine(float start, float end, float value)
        {
            return start + (end - start) * (1f - MathF.Cos(value * MathF.PI)) / 2f;
        }

        public static float EaseInQuart(float start, float end, float value)
        {
            return start + (end - start) * value * value * value * value;
        }

        public static float EaseOutCubic(float start, float end, float value)
        {
            value -= 1f;
            return start + (end - start) * (value * value * value + 1f);
        }

        public static float EaseOutCirc(float start, float end, float value)
        {
            // The shifted value runs from -1 to 0, tracing a quarter circle from start up to end.
            value -= 1f;
            // The Max keeps Sqrt from giving NaN for inputs below 0 or above 2, where 1 - value²
            // turns negative.
            return start + (end - start) * MathF.Sqrt(MathF.Max(0f, 1f - value * value));
        }

        public static float EaseInBack(float start, float end, float value)
        {
            return start + (end - start) * value * value * ((Back + 1f) * value - Back);
        }

        public static float EaseOutBack(float start, float end, float value)
        {
            value -= 1f;
            return start + (end - start) * (value * value * ((Back + 1f) * value + Back) + 1f);
        }

        public static float EaseInOutBack(float start, float end, float value)
        {
            // About 2.595, a stronger overshoot, because each half covers only half the span.
            float s = Back * 1.525f;
            // Doubling splits progress into an in-back half and, shifted by 2, an out-back half
            // that ends at (0 + 2) / 2, the full span.
            value *= 2f;
            if (value < 1f)
            {
                return start + (end - start) / 2f * (value * value * ((s + 1f) * value - s));
            }
            value -= 2f;
            return start + (end - start) / 2f * (value * value * ((s + 1f) * value + s) + 2f);
        }
    }
}
