// Stand-in for the Spine runtime (Spine, Spine.Unity): the timing of animations only, no skeleton
// is drawn. The placeholder skeleton data gives every animation the same length, one second.
namespace Spine
{
    public delegate void TrackEntryDelegate(TrackEntry trackEntry);

    public class TrackEntry
    {
        internal string animation;
        internal bool loop;
        internal float time;

        public event TrackEntryDelegate Complete;

        internal void OnComplete() => Complete?.Invoke(this);

        // Raises the entry's End event, to which nothing here listens.
        public void OnEnd() { }
    }

    public class AnimationState
    {
        internal TrackEntry current;

        public event TrackEntryDelegate Complete;

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop) =>
            current = new TrackEntry { animation = animationName, loop = loop };

        internal void Update(float delta)
        {
            TrackEntry entry = current;
            if (entry == null || (entry.time += delta) < 1) return;
            entry.time -= 1;
            entry.OnComplete();
            Complete?.Invoke(entry);
            if (!entry.loop && current == entry) current = null;
        }
    }

    public class Skeleton
    {
        // The placeholder skeleton has no bones to reset.
        public void SetToSetupPose() { }
    }
}

namespace Spine.Unity
{
    public class SkeletonDataAsset : UnityEngine.Object { }

    public class SkeletonGraphic : UnityEngine.MonoBehaviour
    {
        public SkeletonDataAsset skeletonDataAsset;
        public Skeleton Skeleton { get; } = new Skeleton();
        public AnimationState AnimationState { get; } = new AnimationState();
    }
}
