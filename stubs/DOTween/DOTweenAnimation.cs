// Stand-in for DOTween Pro's DOTweenAnimation component, written for this build: one move of
// its transform's localPosition, from where it is when the tween is made to endValueV3.
using UnityEngine;

namespace DG.Tweening
{
    public class DOTweenAnimation : MonoBehaviour
    {
        public float delay;
        public float duration = 1f;
        public Vector3 endValueV3;
        public bool autoPlay = true;

        private Tweener tween;

        // Made at Start (or at the first DO* call) so a host that sets the fields after AddComponent is heard.
        private void Start()
        {
            Create();
        }

        private Tweener Create()
        {
            if (tween == null)
            {
                Transform tr = transform;
                Vector3 from = tr.localPosition;
                Vector3 end = endValueV3;
                tween = new Tweener(this, duration, null, t => tr.localPosition = Tweener.Lerp(from, end, t));
                tween.delay = tween.delayLeft = delay;
                tween.playing = autoPlay;
            }
            return tween;
        }

        private Tweener Live => Create().active ? tween : null;

        /// <summary>Back to the start (delay included), paused.</summary>
        public void DORewind()
        {
            Tweener t = Live;
            if (t != null)
            {
                t.playing = false;
                t.backwards = false;
                t.delayLeft = t.delay;
                t.Goto(0f);
            }
        }

        public void DOPlayForward()
        {
            Tweener t = Live;
            if (t != null && !t.IsComplete)
            {
                t.backwards = false;
                t.playing = true;
            }
        }

        public void DOPlayBackwards()
        {
            Tweener t = Live;
            if (t != null && t.position > 0f)
            {
                t.backwards = true;
                t.playing = true;
            }
        }

        public void DORestart()
        {
            DORewind();
            DOPlayForward();
        }

        public void DOPause()
        {
            Tweener t = Live;
            if (t != null)
            {
                t.playing = false;
            }
        }

        public void DOKill()
        {
            Create().Kill();
        }
    }
}
