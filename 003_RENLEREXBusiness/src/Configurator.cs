/*
 * Keeps one process-wide configurator client together with the signed-in user's name and
 * privileges. Instance creates the client lazily, using double-checked locking on a volatile
 * field. Connect calls Startup and fills User only on success. Disconnect shuts the client down
 * and resets User, and UserMayEditConfig tests the edit bit of the stored privileges.
 */
using ConfiguratorAdaptor;

namespace RENLEREX.Business
{
    /// <summary>
    /// Process-wide connection to one configurator, signed in as User.
    /// </summary>
    public sealed class Configurator : ConfiguratorClient
    {
        private static volatile Configurator _instance = null;
        private static object _lock = new object();

        private Common.Log Log = Common.Log.Instance;

        public Configurator() { }

        public static Configurator Instance
        {
            get
            {
                // The outer check skips the lock once the instance exists. The inner check, made
                // under the lock, stops two threads that both saw null from each creating an
                // instance.
                if (_instance == null)
                {
                    lock (_lock)
                    {
                        if (_instance == null)
                            _instance = new Configurator();
                    }
                }
                return _instance;
            }
        }

        public UserInfo User { get; } = new UserInfo();

        public bool Connect(string configuratorName, string username, string password)
        {
            // Startup leaves privileges null unless the sign-in succeeds, and User is only updated
            // in that case.
            UserPrivileges privileges = null;
            uint ret = Startup(configuratorName, username, password, ref privileges);
            if (ret == 0)
            {
                User.Username = username;
                User.Privileges = privileges;
                Log.Info(string.Format("Connected to Configurator {0} as {1}", configuratorName, username));
            }
            else
                Log.Warning(string.Format("Failed to connect to Configurator {0} as {1} with error code 0x{2}", configuratorName, username, ret.ToString("X8")));

            return IsConnected();
        }

        public void Disconnect()
        {
            if (IsConnected())
            {
                Shutdown();
                User.Username = "";
                User.Privileges = new UserPrivileges();
                Log.Info("Disconnected from Configurator");
            }
        }

        public bool UserMayEditConfig()
        {
            // With AccessFlags 0x3000 (edit and remove), 0x3000 & 0x1000 gives 0x1000, so the
            // result is true. With 0x2000 alone it gives 0, so the result is false.
            return (User.Privileges.AccessFlags & (uint)eAccessFlags.SAF_EDIT_CONFIG) != 0;
        }
    }
}
