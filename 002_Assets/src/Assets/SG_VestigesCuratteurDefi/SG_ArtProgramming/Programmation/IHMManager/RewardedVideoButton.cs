namespace TORDATRA.TelbetorStarterKit
{
    /// <summary>
    /// A button that offers a rewarded video: a click calls Callback, which shows the video and handles its result.
    /// </summary>
    public abstract class RewardedVideoButton : ButtonController
    {
        protected override void Awake()
        {
            base.Awake();

            _button.onClick.AddListener(Callback);
        }

        protected abstract void Callback();
    }
}
