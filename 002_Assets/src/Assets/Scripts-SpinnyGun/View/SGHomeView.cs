/*
 * Opens the home screen whenever the main process enters the home mode and closes it on any other
 * mode, filling in best score and current stage on each open.
 */
using UnityEngine;
using UnityEngine.UI;
using TORDATRA.TelbetorStarterKit;

namespace SpinnyGun
{
    public class SGHomeView : View
    {
        public Button    shopBtn;
        public Button    switchGunBtn;
        public Text      bestScore;
        public Text      bestStage;
        private SpinnyGunMode       _mode;
        private MainProcess         _process;

        protected override void OnInitialize()
        {
            MainProcess.onModeChanged += MainProcess_onStateChanged;
        }

        private void OnDestroy()
        {
            MainProcess.onModeChanged -= MainProcess_onStateChanged;
        }

        private void MainProcess_onStateChanged(Mode newState, Mode previousState)
        {
            if (newState.id == (int)CoreMode.Home)
            {
                Open();
            }
            else
            {
                Close();
            }
        }

        protected override void OnOpen()
        {
            // The best-score holder is turned on only when a score exists; with 0 it is left as it
            // was, though its text is still set.
            if (StatsManager.instance.bestScore > 0)
            {
                bestScore.transform.parent.gameObject.SetActive(true);
            }
            bestScore.text  = string.Format("Best: {0}", StatsManager.instance.bestScore);
            bestStage.text  = string.Format("Stage {0}", StatsManager.instance.currentStage);
        }
    }
}
