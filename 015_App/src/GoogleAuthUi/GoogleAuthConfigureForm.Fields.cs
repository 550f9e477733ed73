using System.Collections.Generic;
using com.TalnoNor.Trading.controls.element.StepsControl;

namespace GoogleAuthUi
{
    partial class GoogleAuthConfigureForm
    {
        private System.ComponentModel.IContainer components;
        private Controls2.ThemedPanel mainPanel;
        private Controls2.ThemedPanel contentPanel;
        private Controls2.ThemedPanel stepProgressPanel;
        private Controls2.ThemedPanel buttonsPanel;
        private ImageBesideTextButton buttonNext;
        private ImageBesideTextButton buttonPrev;
        private ImageBesideTextButton loginButton;
        private StepControls.ProgressStepsControl stepsControl;
        private GoogleAuth.Setup.StepDownloadControl stepDownloadControl;
        private GoogleAuth.Setup.StepCopyControl stepCopyControl;
        private GoogleAuth.Setup.StepEnterControl stepEnterControl;
        private List<StepModels.ProgressStep> steps;
        private GoogleAuthService.AuthenticatorSetup authenticator;
    }
}
