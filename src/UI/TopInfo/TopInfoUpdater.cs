/*
 * Drives the top info bar from the player's stored parameters. Every few seconds it rewrites the
 * health, bricks and coins text, and when bricks or coins changed since the last refresh it shows
 * a signed delta indicator. ChangeIndicators runs every frame, slides each active indicator
 * downward and hides it once it has dropped one unit. Start must capture the starting balances
 * first, otherwise the first refresh would compare against zero.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI.TopInfo
{   
    public class TopInfoUpdater : MonoBehaviour
    {
        public Text HealthCounter;
        public Text BricksCounter;
        public Text CoinsCounter;

        public GameObject CoinsInd;
        public GameObject BricksInd;
        private Transform _CoinsIndTrans;
        private Transform _BricksIndTrans;
        public Text CoinsIndText;
        public Text BricksIndText;

        /// <summary>
        /// Resting world Y of each indicator, captured the first time it is seen active and
        /// restored when it hides.
        /// </summary>
        private float CoinsIndStdY;
        private float BricksIndStdY;

        /// <summary>
        /// Balances seen at the previous refresh; deltas are measured against these, not against
        /// the previous frame.
        /// </summary>
        private int OldCoins = 0;
        private int OldBricks = 0;
        private Vector3 TempVector = Vector3.zero;

        /// <summary>
        /// Seconds between text refreshes; _UpdateTimer counts down from this value and starts at
        /// zero, so the first Update refreshes at once.
        /// </summary>
        public float UpdateTimer = 3f;
        float _UpdateTimer = 0f;

        void Start()
        {
            // Seeding from the current balances stops the first refresh from showing the whole
            // balance as a gain.
            OldCoins = Characters.CharactersStorage.Instance.PlayerCharParams.CharParametes.Coins;
            OldBricks = Characters.CharactersStorage.Instance.PlayerCharParams.CharParametes.Bricks;
        }

        void Update()
        {
            // Indicator motion runs every frame, outside the timer, so it stays smooth between
            // refreshes.
            ChangeIndicators();
            if (_UpdateTimer > 0)
            {
                _UpdateTimer -= Time.deltaTime;
            }
            else
            {
                int HealthTemp = Characters.CharactersStorage.Instance.PlayerCharParams.CharParametes.Health;
                // Health is shown in hundreds using integer division, so any positive value below
                // 100 is raised to 100 to display 1 instead of 0; for example 50 becomes 100 and
                // shows 1, while 250 shows 2 because 250 / 100 truncates before RoundToInt sees
                // it.
                if (HealthTemp < 100 && HealthTemp > 0)
                {
                    HealthTemp = 100;
                }
                // Negative health displays as 0.
                if (HealthTemp < 0) HealthTemp = 0;
                HealthCounter.text = "" + HelpersScript.NumToText.NumberToTextConversion(Mathf.RoundToInt(HealthTemp / 100));

                // The bricks text and indicator are optional and are skipped when unassigned.
                if (BricksCounter != null)
                    BricksCounter.text = "" + HelpersScript.NumToText.NumberToTextConversion(Characters.CharactersStorage.Instance.PlayerCharParams.CharParametes.Bricks);
                if (BricksInd != null)
                {
                    // Example: with OldBricks at 10, a current value of 15 gives "+5" and a value
                    // of 7 gives "-3". Activating an indicator that is already visible only
                    // changes its text, and it keeps falling from where it is.
                    if (OldBricks != Characters.CharactersStorage.Instance.PlayerCharParams.CharParametes.Bricks)
                    {
                        if (Characters.CharactersStorage.Instance.PlayerCharParams.CharParametes.Bricks > OldBricks)
                        {
                            BricksIndText.text = "+" + (Characters.CharactersStorage.Instance.PlayerCharParams.CharParametes.Bricks - OldBricks);
                        }
                        else if (Characters.CharactersStorage.Instance.PlayerCharParams.CharParametes.Bricks < OldBricks)
                        {
                            BricksIndText.text = "-" + (OldBricks - Characters.CharactersStorage.Instance.PlayerCharParams.CharParametes.Bricks);
                        }
                        BricksInd.SetActive(true);
                    }
                }

                // Coins are divided by 100 with integer division before display, so 12345 displays
                // 123.
                CoinsCounter.text = "" + HelpersScript.NumToText.NumberToTextConversion(Mathf.RoundToInt(Characters.CharactersStorage.Instance.PlayerCharParams.CharParametes.Coins / 100));
                if (CoinsInd != null)
                {
                    if (OldCoins != Characters.CharactersStorage.Instance.PlayerCharParams.CharParametes.Coins)
                    {
                        if (Characters.CharactersStorage.Instance.PlayerCharParams.CharParametes.Coins > OldCoins)
                        {
                            // The difference is divided by 100 before the string concatenation, so
                            // a gain of 250 shows "+2" and a gain under 100 shows "+0".
                            CoinsIndText.text = "+" + (Characters.CharactersStorage.Instance.PlayerCharParams.CharParametes.Coins - OldCoins) / 100;
                        }
                        else if (Characters.CharactersStorage.Instance.PlayerCharParams.CharParametes.Coins < OldCoins)
                        {
                            CoinsIndText.text = "-" + (OldCoins - Characters.CharactersStorage.Instance.PlayerCharParams.CharParametes.Coins) / 100;
                        }
                        CoinsInd.SetActive(true);
                    }
                }

                // The snapshots update on every refresh, even when an indicator is unassigned, so
                // each delta covers only one refresh interval.
                OldCoins = Characters.CharactersStorage.Instance.PlayerCharParams.CharParametes.Coins;
                OldBricks = Characters.CharactersStorage.Instance.PlayerCharParams.CharParametes.Bricks;

                _UpdateTimer = UpdateTimer;
            }
        }

        /// <summary>
        /// Moves each active indicator down by deltaTime / 2 per frame, which is half a world unit
        /// per second, so it reaches the one-unit limit after about two seconds and then snaps back
        /// to its resting Y and deactivates.
        /// </summary>
        void ChangeIndicators()
        {
            if (CoinsInd != null && CoinsInd.activeSelf)
            {
                // The transform and resting Y are cached on first activation only, so later
                // changes to the indicator's resting place are not picked up.
                if (_CoinsIndTrans == null)
                {
                    _CoinsIndTrans = CoinsInd.transform;
					CoinsIndStdY = _CoinsIndTrans.position.y;
                }

                TempVector = _CoinsIndTrans.position;
                TempVector.Set(_CoinsIndTrans.position.x, _CoinsIndTrans.position.y - Time.deltaTime / 2, _CoinsIndTrans.position.z);
                _CoinsIndTrans.position = TempVector;

                if (Mathf.Abs(_CoinsIndTrans.position.y - CoinsIndStdY) >= 1f)
                {
                    TempVector = _CoinsIndTrans.position;
                    TempVector.Set(_CoinsIndTrans.position.x, CoinsIndStdY, _CoinsIndTrans.position.z);
                    _CoinsIndTrans.position = TempVector;
                    CoinsInd.SetActive(false);
                }
            }

            if (BricksInd != null && BricksInd.activeSelf)
            {
                // Same caching and motion as the coins indicator.
                if (_BricksIndTrans == null)
                {
                    _BricksIndTrans = BricksInd.transform;
					BricksIndStdY = _BricksIndTrans.position.y;
                }

                TempVector = _BricksIndTrans.position;
                TempVector.Set(_BricksIndTrans.position.x, _BricksIndTrans.position.y - Time.deltaTime / 2, _BricksIndTrans.position.z);
                _BricksIndTrans.position = TempVector;
                if (Mathf.Abs(_BricksIndTrans.position.y - BricksIndStdY) >= 1f)
                {
                    TempVector = _BricksIndTrans.position;
                    TempVector.Set(_BricksIndTrans.position.x, BricksIndStdY, _BricksIndTrans.position.z);
                    _BricksIndTrans.position = TempVector;
                    BricksInd.SetActive(false);
                }
            }
        }
    }
}
