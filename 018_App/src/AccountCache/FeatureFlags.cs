
/*
 * Reports whether the linked-workspace account feature is on: true when the current user session
 * has the ACCOUNT_LINKED_WORKSPACE flag or the internal override is set.
 */
namespace AccountCache {
    internal static class FeatureFlags {
        private static bool linkedWorkspaceOverride;

        public static bool IsAccountLinkedWorkspace =>
            (
                global::Charting.UserSession.Current.HasFeatureFlag("ACCOUNT_LINKED_WORKSPACE")) || (LinkedWorkspaceOverride);

        public static bool LinkedWorkspaceOverride {
            get => linkedWorkspaceOverride;
            internal set => linkedWorkspaceOverride = value;
        }
    }
}
