/*
 * Reports no project as a web project, creates no project info and accepts hook and unhook
 * requests without doing anything.
 */
using EnvDTE;

using DevExpress.ZenmeRix.WebProjectInfo;

namespace DevExpress.ZenmeRix.WebProjectInfo {
    public class WebProjectManager70 : WebProjectManager {
        public override WebProjectInfo CreateProjectInfo(EnvDTE.Project project) {
            return null;
        }
        public override bool IsWebProject(EnvDTE.Project project) {
            return false;
        }
        public override void HookEvents(EnvDTE.Project project, IWebSiteProjectEngineEventsListener listener) {
        }
        public override void UnhookEvents(EnvDTE.Project project) {
        }
    }
}
