/*
 * Launch copies the argument table with lower-cased keys, adds a new iTween component to the
 * target and reads time, delay, ease, loop and space from it. Value tweens and the From variants
 * set their start and end at launch; To tweens read them in Update once the delay has run out.
 * Each Update advances the clock, eases the progress, applies the value, sends onupdate and at the
 * end either sends oncomplete and removes itself or restarts for a loop.
 */
using System;
using System.Collections;
using UnityEngine;

namespace GarnoNo
{
    /// <summary>
    /// Small tween component: each call adds one iTween to the target object, driven by its own Update.
    /// Hash keys match in any case. ValueTo hands its value to the onupdate receiver in its own type
    /// (ints become floats, doubles stay doubles). Callbacks go by SendMessage to the onupdatetarget /
    /// oncompletetarget object, by default the tweened one. A finished tween removes itself.
    /// </summary>
    public class iTween : MonoBehaviour
    {
        /// <summary>
        /// Parse matches these by name without regard to case; Curve maps linear and any value it
        /// does not list to Ease.Linear.
        /// </summary>
        public enum EaseType { easeInSine, easeOutSine, easeInOutSine, easeOutCirc, linear, easeInBack, easeOutBack }

        /// <summary>
        /// loop replays from start to end; pingPong flips direction each cycle; neither waits the
        /// delay again after the first cycle.
        /// </summary>
        public enum LoopType { none, loop, pingPong }

        private enum Kind { Value, Move, Scale }

        private Kind kind;
        private Hashtable args;
        private string tweenName;
        /// <summary>
        /// Boxed float, double, Color or Vector3; Interpolate switches on from's runtime type and
        /// casts to to the same type.
        /// </summary>
        private object from;
        private object to;
        private float time;
        private float delay;
        private float elapsed;
        private Func<float, float, float, float> ease;
        private LoopType loopType;
        private bool unscaled;
        private bool isLocal;
        /// <summary>
        /// True once from and to are set; set at launch for Value and From tweens, otherwise when
        /// the delay ends.
        /// </summary>
        private bool started;
        private bool stopped;
        private bool forward = true;

        public static Hashtable Hash(params object[] args)
        {
            Hashtable hash = new Hashtable();
            // Pairs arguments as key then value; an odd last argument is dropped and a repeated
            // key keeps its last value, so Hash("time", 1, "x") holds only time.
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                hash[args[i]] = args[i + 1];
            }
            return hash;
        }

        public static void ValueTo(GameObject target, Hashtable args) { Launch(target, args, Kind.Value, false); }

        public static void MoveTo(GameObject target, Hashtable args) { Launch(target, args, Kind.Move, false); }

        /// <summary>Jumps to the given position and tweens back to the current one.</summary>
        public static void MoveFrom(GameObject target, Hashtable args) { Launch(target, args, Kind.Move, true); }

        public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, args, Kind.Scale, false); }

        /// <summary>Jumps to the given scale and tweens back to the current one.</summary>
        public static void ScaleFrom(GameObject target, Hashtable args) { Launch(target, args, Kind.Scale, true); }

        public static void Stop(GameObject target)
        {
            Stop(target, false);
        }

        public static void Stop(GameObject target, bool includeChildren)
        {
            iTween[] tweens = includeChildren ? target.GetComponentsInChildren<iTween>(true) : target.GetComponents<iTween>();
            foreach (iTween tween in tweens)
            {
                tween.Halt();
            }
        }

        public static void StopByName(GameObject target, string name)
        {
            foreach (iTween tween in target.GetComponents<iTween>())
            {
                if (tween.tweenName == name)
                {
                    tween.Halt();
                }
            }
        }

        private static void Launch(GameObject target, Hashtable raw, Kind kind, bool reverse)
        {
            Hashtable args = new Hashtable();
            foreach (DictionaryEntry entry in raw)
            {
                args[entry.Key.ToString().ToLowerInvariant()] = entry.Value;
            }

            // Each call adds its own component, so two tweens on one object both write the
            // transform every frame.
            iTween tween = target.AddComponent<iTween>();
            tween.kind = kind;
            tween.args = args;
            tween.tweenName = args["name"] as string;
            // Convert.ToSingle takes ints, doubles and numeric strings; time defaults to 1 and
            // delay to 0.
            tween.time = args["time"] != null ? Convert.ToSingle(args["time"]) : 1f;
            tween.delay = args["delay"] != null ? Convert.ToSingle(args["delay"]) : 0f;
            tween.ease = Curve(Parse(args["easetype"], EaseType.linear));
            tween.loopType = Parse(args["looptype"], LoopType.none);
            // Only a real bool true counts; a string such as "true" leaves the flag off.
            tween.unscaled = args["ignoretimescale"] is bool unscaled && unscaled;
            tween.isLocal = args["islocal"] is bool local && local;

            if (kind == Kind.Value)
            {
                // Each end is converted with the other in view, so from 0 (int) and to 5.0
                // (double) both become doubles; Colors pass through unchanged.
                tween.from = Number(args["from"], args["to"]);
                tween.to = Number(args["to"], args["from"]);
                tween.started = true;
            }
            else if (reverse)
            {
                // The current value becomes the end and the object jumps to the given one now, so
                // it already sits there during the delay.
                Vector3 current = tween.Current;
                tween.to = current;
                tween.from = tween.Given(current);
                tween.Apply(tween.from);
                tween.started = true;
            }
        }

        private static T Parse<T>(object value, T fallback) where T : struct
        {
            if (value is T typed)
            {
                return typed;
            }
            // Enum.TryParse with ignoreCase also reads numbers, so an easetype of 2 gives
            // easeInOutSine; an unreadable value gives the fallback.
            return value != null && Enum.TryParse(value.ToString(), true, out T parsed) ? parsed : fallback;
        }

        private static Func<float, float, float, float> Curve(EaseType type)
        {
            switch (type)
            {
                case EaseType.easeInSine: return Ease.EaseInSine;
                case EaseType.easeOutSine: return Ease.EaseOutSine;
                case EaseType.easeInOutSine: return Ease.EaseInOutSine;
                case EaseType.easeOutCirc: return Ease.EaseOutCirc;
                case EaseType.easeInBack: return Ease.EaseInBack;
                case EaseType.easeOutBack: return Ease.EaseOutBack;
                default: return Ease.Linear;
            }
        }

        /// <summary>Plain numbers become float, or double when either end is a double.</summary>
        private static object Number(object value, object other)
        {
            if (value is double || (other is double && value is IConvertible))
            {
                return Convert.ToDouble(value);
            }
            return value is IConvertible ? Convert.ToSingle(value) : value;
        }

        private Vector3 Current
        {
            get
            {
                if (kind == Kind.Scale)
                {
                    return transform.localScale;
                }
                return isLocal ? transform.localPosition : transform.position;
            }
        }

        /// <summary>The "position"/"scale" vector, else the current one with the given x/y/z.</summary>
        private Vector3 Given(Vector3 current)
        {
            // A scale or position entry that is not a Vector3 is ignored; x, y and z then replace
            // single axes, so current (1, 2, 3) with x 5 gives (5, 2, 3).
            if (args[kind == Kind.Scale ? "scale" : "position"] is Vector3 vector)
            {
                return vector;
            }
            if (args["x"] != null) current.x = Convert.ToSingle(args["x"]);
            if (args["y"] != null) current.y = Convert.ToSingle(args["y"]);
            if (args["z"] != null) current.z = Convert.ToSingle(args["z"]);
            return current;
        }

        private void Apply(object value)
        {
            if (kind == Kind.Scale)
            {
                transform.localScale = (Vector3)value;
            }
            else if (kind == Kind.Move)
            {
                if (isLocal)
                {
                    transform.localPosition = (Vector3)value;
                }
                else
                {
                    transform.position = (Vector3)value;
                }
            }
        }

        private object Interpolate(float progress)
        {
            if (progress >= 1f)
            {
                // Returning to exactly at the end keeps float error and back-ease overshoot out of
                // the final value.
                return to;
            }
            float e = ease(0f, 1f, progress);
            switch (from)
            {
                // From 0.0 to 10.0 at eased 0.25 gives 2.5; Number has made both ends doubles.
                case double d: return d + ((double)to - d) * e;
                case float f: return Lerp(f, (float)to, e);
                case Color a:
                    Color b = (Color)to;
                    return new Color(Lerp(a.r, b.r, e), Lerp(a.g, b.g, e), Lerp(a.b, b.b, e), Lerp(a.a, b.a, e));
                default:
                    Vector3 u = (Vector3)from;
                    Vector3 v = (Vector3)to;
                    return new Vector3(Lerp(u.x, v.x, e), Lerp(u.y, v.y, e), Lerp(u.z, v.z, e));
            }
        }

        private static float Lerp(float a, float b, float e)
        {
            return a + (b - a) * e;
        }

        private void Send(string key, object arg)
        {
            string method = args[key] as string;
            if (method == null)
            {
                return;
            }
            object explicitTarget = args[key + "target"];
            // A target entry that is not a GameObject sends nothing; DontRequireReceiver means a
            // missing method raises no error.
            GameObject target = explicitTarget == null ? gameObject : explicitTarget as GameObject;
            if (target != null)
            {
                target.SendMessage(method, arg, SendMessageOptions.DontRequireReceiver);
            }
        }

        private void Halt()
        {
            if (!stopped)
            {
                // Ends the tween silently: no final value is applied and oncomplete is not sent.
                stopped = true;
                Destroy(this);
            }
        }

        private void Update()
        {
            if (stopped)
            {
                return;
            }

            elapsed += unscaled ? Time.unscaledDeltaTime : Time.deltaTime;
            if (elapsed < delay)
            {
                return;
            }

            if (!started)
            {
                started = true;
                from = Current;
                // Read when the delay ends, so moves made by other code during the delay become
                // the start.
                to = Given(Current);
            }

            // Time 2, delay 0.5 and elapsed 1.5 give t 0.5; a time of 0 or less finishes on the
            // first active frame.
            float t = time > 0f ? (elapsed - delay) / time : 1f;
            bool finished = t >= 1f;
            if (finished)
            {
                t = 1f;
            }

            // Backward pingPong legs ease 1 - t, and a finished backward leg applies from
            // directly.
            object value = forward ? Interpolate(t) : (finished ? from : Interpolate(1f - t));
            Apply(value);
            Send("onupdate", value);

            // stopped can change here when an onupdate receiver calls Stop during Send.
            if (!finished || stopped)
            {
                return;
            }

            if (loopType == LoopType.none)
            {
                stopped = true;
                Send("oncomplete", args["oncompleteparams"]);
                Destroy(this);
                return;
            }

            if (loopType == LoopType.pingPong)
            {
                forward = !forward;
            }
            // Time past the end of a cycle is dropped; loop keeps its direction and restarts at
            // from.
            elapsed = delay;
        }
    }
}
