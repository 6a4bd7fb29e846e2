/*
 * Unity component that persists across scene loads, builds one GamePattern per game type on Awake,
 * and refreshes static clocks every frame, measured from when Start ran. It also offers a helper
 * that turns a string into a lowercase hexadecimal MD5 hash.
 */
using UnityEngine;
using System.Security.Cryptography;
using System.Text;

namespace DOMINO
{
    public abstract class GameManager : MonoBehaviour
    {
        public static int sTournamentId;
        protected static System.DateTime sGloabalTime;
        public static long sMilliseconds;
        public static float sSeconds;
        public static int sSecondsRelative;

        public static GamePattern[] sGamePatterns = new GamePattern[NetworkableConfig.GameDominoTypeCount];

        public static string GetMd5Hash(string _input)
        {
            StringBuilder sb = new StringBuilder();

            using (MD5 md5 = MD5.Create())
            {
                byte[] data = md5.ComputeHash(Encoding.UTF8.GetBytes(_input));

                for (int i = 0; i < data.Length; i++)
                {
                    // Each of the 16 hash bytes becomes two hex digits, giving a 32-character
                    // string.
                    sb.Append(data[i].ToString("x2"));
                }
            }
            return sb.ToString();
        }

        private static void SetupMilliseconds()
        {
            sSecondsRelative = TimeConverter.SecondsNow();
            // Milliseconds since Start recorded sGloabalTime; sSeconds is the same span in
            // seconds, so 2500 ms gives 2.5.
            sMilliseconds = (long)(System.DateTime.Now - sGloabalTime).TotalMilliseconds;
            sSeconds = (float)(sMilliseconds * 0.001);
        }
        public virtual void Awake()
        {
            // Keeps the game loop running while the window is unfocused.
            Application.runInBackground = true;
            DontDestroyOnLoad(gameObject);
            for (int i = 0; i < NetworkableConfig.GameDominoTypeCount; i++)
            {
                sGamePatterns[i] = GamePattern.Create(i);
            }
        }

        public virtual void Start()
        {
            sGloabalTime = System.DateTime.Now;
            SetupMilliseconds();
        }

        public virtual void Update()
        {
            SetupMilliseconds();
        }
    }
}
