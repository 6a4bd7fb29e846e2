/*
 * Holds the table's scene layout: size, bounds, anchor points and per-seat deck helpers. It hides
 * itself on load and registers with GuiManager.
 */
using UnityEngine;

namespace DOMINO.CLIENT
{
    public class GameScene : MonoBehaviour
    {
        [Tooltip("Размер стола.")]
        public float mSizeX;
        [Tooltip("Размер стола.")]
        public float mSizeZ;
        [Tooltip("Размер стола.")]
        public Vector2 mBoundX;
        [Tooltip("Размер стола.")]
        public Vector2 mBoundZ;
        [Tooltip("Позиция первой домино на столе.")]
        public Transform mTableConnector;
        [Tooltip("Позиция сообщений игрока на столе.")]
        public Transform mMyMessageConnector;
        [Tooltip("Вспомогательные элементы для костей игроков.")]
        public SceneDeckHelper[] mDecks = new SceneDeckHelper[NetworkableConfig.MaxPlayerCount];

        /// <summary>
        /// The scene object starts inactive until GuiManager activates it.
        /// </summary>
        void Awake()
        {
            gameObject.SetActive(false);
            GuiManager.Instance.OnGameSceneLoaded(this);
        }
    }
}
