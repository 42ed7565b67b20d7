using Spine.Unity;

public class lzhspine
{
    /// <summary>
    /// Plays animation name on track 0 of graphic with data, and calls callback when that entry completes.
    /// </summary>
    public static void change_anim_ui(SkeletonGraphic graphic, SkeletonDataAsset data, string name, bool loop, chat_manager.begintalkoverAction callback)
    {
        graphic.skeletonDataAsset = data;
        graphic.AnimationState.SetAnimation(0, name, loop).Complete += (Spine.TrackEntry trackEntry) =>
        {
            if (callback != null)
            {
                callback();
            }
        };
    }
}
