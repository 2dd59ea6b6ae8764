using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace GarnoNo
{
    /// <summary>
    /// The fly-to-wallet effect: pooled UIRubyPiece objects fly from a popup to the wallet icon, and
    /// each arriving piece reports its share of the amount to the OnRubyReach listeners; the shares
    /// add up to the amount. Spreads are given in screen pixels and turned into world units through the
    /// reference camera (one unit a pixel without one). Runs in unscaled time.
    /// </summary>
    public class RubyFlowHandler : MonoBehaviour
    {
        private class Flight
        {
            public UIRubyPiece Piece;
            public Transform Target;
            public Vector3 Start;
            public Vector3 Via;
            public bool TwoStep;
            public float Delay;
            public float Elapsed;
            public double Share;
        }

        [SerializeField] private string piecePoolKey = "RubyFlow";
        [SerializeField] private float flightTime = 0.8f;
        [SerializeField] private float stagger = 0.3f;

        private readonly List<Flight> flights = new List<Flight>();
        private UnityAction<double> onRubyReach;
        private Camera referenceCamera;

        public RubyFlowHandler AddOnRubyReach(UnityAction<double> callback)
        {
            onRubyReach += callback;
            return this;
        }

        public RubyFlowHandler SetReferenceCamera(Camera cam)
        {
            referenceCamera = cam;
            return this;
        }

        /// <summary>
        /// Pieces first burst out to random points within spread pixels of from, then fly to to.
        /// </summary>
        public void SpawnRubyFlowTwoStep(double amount, int pieceCount, uint spread, Transform from, Transform to)
        {
            Spawn(amount, pieceCount, spread, true, from, to);
        }

        /// <summary>
        /// Pieces fly to to along curves bent up to distortion pixels off the straight line.
        /// </summary>
        public void SpawnRubyFlowDistorted(double amount, int distortion, int pieceCount, Transform from, Transform to)
        {
            Spawn(amount, pieceCount, distortion, false, from, to);
        }

        private void Spawn(double amount, int pieceCount, float spreadPixels, bool twoStep, Transform from, Transform to)
        {
            int count = Mathf.Max(1, pieceCount);
            float unitsPerPixel = referenceCamera != null ? referenceCamera.orthographicSize * 2f / Screen.height : 1f;
            float spread = spreadPixels * unitsPerPixel;
            double paid = 0;

            for (int i = 0; i < count; i++)
            {
                double share = i == count - 1 ? amount - paid : amount / count;
                paid += share;

                UIRubyPiece piece = ObjectPooler.Instance.GetPooledObject<UIRubyPiece>(piecePoolKey);
                if (piece == null)
                {
                    onRubyReach?.Invoke(share);
                    continue;
                }

                Vector3 start = from.position;
                Vector3 via = twoStep ? start : Vector3.Lerp(start, to.position, 0.5f);
                via += new Vector3(Random.Range(-spread, spread), Random.Range(-spread, spread), 0);

                piece.transform.SetParent(transform, false);
                piece.transform.position = start;
                piece.transform.rotation = Quaternion.identity;
                piece.transform.localScale = Vector3.one;

                flights.Add(new Flight
                {
                    Piece = piece,
                    Target = to,
                    Start = start,
                    Via = via,
                    TwoStep = twoStep,
                    Delay = stagger * i / count,
                    Share = share
                });
            }
        }

        private void Update()
        {
            float dt = Time.unscaledDeltaTime;

            for (int i = flights.Count - 1; i >= 0; i--)
            {
                Flight flight = flights[i];
                flight.Elapsed += dt;
                float t = Mathf.Clamp01((flight.Elapsed - flight.Delay) / flightTime);

                // A piece taken away early (or a vanished wallet) still pays its share.
                bool gone = flight.Piece == null || !flight.Piece.gameObject.activeSelf || flight.Target == null;
                if (!gone)
                {
                    flight.Piece.transform.position = PositionAt(flight, t);
                    if (flight.Piece.rigidbody2d != null)
                    {
                        flight.Piece.rigidbody2d.velocity = Vector2.zero;
                    }
                }

                if (gone || t >= 1f)
                {
                    flights.RemoveAt(i);
                    if (flight.Piece != null)
                    {
                        flight.Piece.Deactivate();
                    }
                    onRubyReach?.Invoke(flight.Share);
                }
            }
        }

        private static Vector3 PositionAt(Flight flight, float t)
        {
            Vector3 end = flight.Target.position;
            if (flight.TwoStep)
            {
                // The burst takes the first third, the flight to the wallet the rest.
                return t < 1f / 3f
                    ? Vector3.Lerp(flight.Start, flight.Via, Ease.EaseOutSine(0f, 1f, t * 3f))
                    : Vector3.Lerp(flight.Via, end, Ease.EaseInSine(0f, 1f, (t - 1f / 3f) * 1.5f));
            }

            float e = Ease.EaseInSine(0f, 1f, t);
            return Vector3.Lerp(Vector3.Lerp(flight.Start, flight.Via, e), Vector3.Lerp(flight.Via, end, e), e);
        }
    }
}
