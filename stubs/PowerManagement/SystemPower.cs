// Stand-in for the operating system's power notifications and keep-awake calls. On Windows the
// native power subject receives WM_POWERBROADCAST and WM_ENDSESSION in a hidden window, and the
// keep-awake calls are SetThreadExecutionState. These machines have neither: the subject registers
// here, Broadcast and EndSession deliver a power event to it as the system would, and the
// execution state is kept as SetThreadExecutionState keeps it.
namespace Bravenia.Utility
{
    internal static unsafe class SystemPower
    {
        public const uint ES_SYSTEM_REQUIRED = 0x00000001;
        public const uint ES_DISPLAY_REQUIRED = 0x00000002;
        public const uint ES_CONTINUOUS = 0x80000000;

        private static IPowerSubject* s_pSubject;
        private static uint s_executionState = ES_CONTINUOUS;

        /// <summary>
        /// The state that the last ES_CONTINUOUS call set.
        /// </summary>
        public static uint ExecutionState
        {
            get { return s_executionState; }
        }

        public static void Register(IPowerSubject* pPower)
        {
            s_pSubject = pPower;
        }

        public static void Unregister(IPowerSubject* pPower)
        {
            if (s_pSubject == pPower)
                s_pSubject = null;
        }

        /// <summary>
        /// Returns the previous state; only a call with ES_CONTINUOUS keeps its flags.
        /// </summary>
        public static uint SetThreadExecutionState(uint esFlags)
        {
            uint previous = s_executionState;
            if ((esFlags & ES_CONTINUOUS) != 0)
                s_executionState = esFlags;
            return previous;
        }

        /// <summary>
        /// WM_POWERBROADCAST with the PBT_* code; returns whether the change is allowed.
        /// </summary>
        public static bool Broadcast(uint wParam)
        {
            return s_pSubject == null || NativeModule.PowerBroadcast(s_pSubject, wParam);
        }

        /// <summary>
        /// WM_ENDSESSION: the user logs off or the system shuts down.
        /// </summary>
        public static void EndSession()
        {
            if (s_pSubject != null)
                NativeModule.EndSession(s_pSubject);
        }
    }
}
