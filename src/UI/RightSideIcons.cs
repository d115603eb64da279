/*
 * Singleton that shows an unread chat counter badge. Start shows the current
 * ChatSystemMain.UnreadMessages count or hides the badge, and the static SetChatMessages can
 * update it later.
 */
using UnityEngine;
using ChatSystem;
using AppSettings;
using Server;
using UnityEngine.UI;

namespace UI
{
    public class RightSideIcons : MonoBehaviour
    {
        public static RightSideIcons Instance
        {
            get;
            set;
        }


        public GameObject ChatMessages;
        public Text ChatMessagesText;

        void Awake()
        {
            Instance = this;
        }

        void Start()
        {
            if (ChatSystemMain.UnreadMessages > 0)
            {
                SetChatMessages(ChatSystemMain.UnreadMessages);
            }
            else
            {
                ChatMessages.SetActive(false);
            }
        }

        /// <summary>
        /// Being static, this works through Instance, so an instance must have awoken first.
        /// </summary>
        public static void SetChatMessages(int count)
        {
            if (count > 0)
            {
                Instance.ChatMessages.SetActive(true);
                // Counts from 1 to 10 are shown as numbers and anything above shows "10+", so 11
                // displays "10+". Zero or a negative count hides the badge.
                if (count <= 10)
                {
                    Instance.ChatMessagesText.text = count.ToString();
                }
                else
                {
                    Instance.ChatMessagesText.text = "10+";
                }

            }
            else
            {
                Instance.ChatMessages.SetActive(false);
            }


        }

    }

}
