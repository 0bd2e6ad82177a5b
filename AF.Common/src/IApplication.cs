using System;

namespace AF.Common
{
    /// <summary>
    /// A module's entry point, created by the platform and driven by the framework.
    /// </summary>
    public interface IApplication
    {
        Guid AppId { get; }

        IUserInterface UI { get; set; }

        Edition[] GetEditions(int[] featureCodes);

        void Start(IApplicationInterface aI);

        void Stop();

        void Show();

        void Hide();
    }
}
