/*
 * Base for mode controllers: keeps the application and interface given at construction, read-only
 * afterwards, plus a UI property that each subclass's Execute uses, so it is set before Execute is
 * called.
 */
using AF.Common;

namespace Lib.Common.Modes
{
    public abstract class ModeController<TModeUserInterface> : IModeController where TModeUserInterface : IModeUserInterface
    {
        public abstract void Execute();

        public TModeUserInterface UI { get; set; }
        public IApplication Application { get; private set; }
        public IApplicationInterface AI { get; private set; }

        protected ModeController(IApplication application, IApplicationInterface aI)
        {
            Application = application;
            AI = aI;
        }

    }

}
