namespace App.RP.Common.ShowIllustrationMode
{
    /// <summary>
    /// One panel of the illustration screen. The panel type decides which mode the application
    /// opens when the panel is selected; the title is what the panel shows.
    /// </summary>
    public class IllustrationMenuPanel
    {
        public IllustrationMenuPanelType PanelType { get; set; }

        public string Title
        {
            get
            {
                switch (PanelType)
                {
                    case IllustrationMenuPanelType.DataEntry:
                        return "Data Entry";
                    case IllustrationMenuPanelType.YourSolution:
                        return "Your Solution";
                    case IllustrationMenuPanelType.CustomSolution:
                        return "Custom Solution";
                    case IllustrationMenuPanelType.Prices:
                        return "Pricing";
                    default:
                        return "Proposal";
                }
            }
        }
    }
}
