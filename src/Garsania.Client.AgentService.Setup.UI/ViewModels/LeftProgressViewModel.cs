/*
 * Builds the left progress panel for each wizard stage. Each static factory picks one mark per
 * step, wraps the marks in a fixed instance and sets that instance as the DataContext of a new
 * LeftProgress view. Steps before the current one show the check mark, the current one shows the
 * pointer and later ones show the pending mark. Only the installation step can end with the cross
 * mark.
 */
#region Using Directives

using Garsania.Client.AgentService.Setup.UI.Views;

#endregion

namespace Garsania.Client.AgentService.Setup.UI.ViewModels
{
    /// <summary>
    /// The wizard's steps as the left progress panel shows them: each step's mark tells whether it is
    /// done, current, failed or still to come.
    /// </summary>
    public class LeftProgressViewModel
    {
        private const string Pending   = "";
        private const string Current   = "\u25BA";
        private const string Succeeded = "\u2714";
        private const string Failed    = "\u2716";

        /// <summary>
        /// Private, so instances come only from the factories below; the marks never change after
        /// construction, which is why no property change is ever raised.
        /// </summary>
        private LeftProgressViewModel(string welcomeMark, string requirementsMark, string installationMark, string summaryMark)
        {
            WelcomeMark      = welcomeMark;
            RequirementsMark = requirementsMark;
            InstallationMark = installationMark;
            SummaryMark      = summaryMark;
        }

        public string WelcomeMark { get; }
        public string RequirementsMark { get; }
        public string InstallationMark { get; }
        public string SummaryMark { get; }

        #region Methods

        public static LeftProgress GetWelcomeProgress()
        {
            return Create(new LeftProgressViewModel(Current, Pending, Pending, Pending));
        }

        public static LeftProgress GetRequirementProgress()
        {
            return Create(new LeftProgressViewModel(Succeeded, Current, Pending, Pending));
        }

        public static LeftProgress GetInstallationProgress()
        {
            return Create(new LeftProgressViewModel(Succeeded, Succeeded, Current, Pending));
        }

        public static LeftProgress GetInstallationSuccessfulProgress()
        {
            // Marks installation as done while the summary step stays pending, unlike
            // GetSummaryProgress, which marks the summary as current.
            return Create(new LeftProgressViewModel(Succeeded, Succeeded, Succeeded, Pending));
        }

        public static LeftProgress GetInstallationUnsuccessfulProgress()
        {
            return Create(new LeftProgressViewModel(Succeeded, Succeeded, Failed, Pending));
        }

        public static LeftProgress GetSummaryProgress()
        {
            return Create(new LeftProgressViewModel(Succeeded, Succeeded, Succeeded, Current));
        }

        /// <summary>
        /// Every call builds a fresh view, so moving to another stage replaces the panel rather
        /// than updating one that is already bound.
        /// </summary>
        private static LeftProgress Create(LeftProgressViewModel viewModel)
        {
            return new LeftProgress { DataContext = viewModel };
        }

        #endregion
    }
}
