/*
 * Shows the level-up popup from backend level data. ProcessData fills the localized labels and
 * records whether fireworks are wanted. Init hands the level's cards and a merged reward list to
 * the animated config, and LateInit plays the firework sequence once. The flag set in ProcessData
 * is consumed in LateInit, and PrepareFirework must fill the effect list before the StartFirework
 * coroutine walks it.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Effects;
using GalsaNia.Quatatia.Modules.Notifications.Scripts;
using GalsaNia.Quatatia.Services;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Rewards
{
    public class LevelUpNotification : BackendNotification<LevelUpNotificationData>
    {
        /// <summary>
        /// Receives the localized labels and, in Init, the cards and reward list; the final true
        /// argument is where the preview popup passes false to its own config.
        /// </summary>
        public LevelUpAnimatedConfig Config;

        /// <summary>
        /// Fireworks play only when this reference is set and the data asked for them.
        /// </summary>
        public GameObject Firework;
        /// <summary>
        /// Copied from LevelUpNotificationData.ShowFireworks and cleared after the first firework
        /// run, so a further LateInit call does not replay the sequence.
        /// </summary>
        private bool _fireFirework;


        /// <summary>
        /// With no backend data this does nothing, so the popup stays open; base.Close runs only
        /// once data has arrived.
        /// </summary>
        public override void Close()
        {
            if (_backendData != null)
            {
                base.Close();
            }
        }

        protected override void ProcessData(LevelUpNotificationData data)
        {
            base.ProcessData(data);

            // All three labels come from fixed localization keys and do not depend on the level
            // data.
            Config.TitleLabel.text = Loca.Get("popup_levelup_headline");
            Config.ContentLabel.text = Loca.Get("level_up_popup_new_cards_msg");
            Config.RewardsLabel.text = Loca.Get("level_up_popup_gratification");

            var cards = _backendData.LevelRewards.Cards.Cast<ICard>();
            var cardsToGrant = cards as ICard[] ?? cards.ToArray();

            _fireFirework = data.ShowFireworks;
        }

        protected override void Init()
        {
            base.Init();

            // Init may run before any data is set; in that case Config is left uninitialized.
            if (_backendData != null)
            {
                Config.Init(_backendData.LevelRewards.Cards.Cast<ICard>(), PrepareRewards(_backendData), true);
            }
        }

        protected override void LateInit()
        {
            base.LateInit();
            if (_fireFirework && Firework != null)
            {
                // PrepareFirework must run before the coroutine starts, because StartFirework
                // iterates the _effects array that it fills.
                PrepareFirework();
                StartCoroutine(StartFirework());
                _fireFirework = false;
            }
        }

        /// <summary>
        /// Copies the backend reward list and appends money and premium as IntRewards, each only
        /// when positive. For Money 500 and Premium 0, the result is the listed rewards plus one
        /// Money IntReward of 500. Subclasses may override this.
        /// </summary>
        protected virtual IEnumerable<VOReward> PrepareRewards(LevelUpNotificationData data)
        {
            var rewards = new List<VOReward>();

            rewards.AddRange(data.LevelRewards.Rewards);

            if (data.LevelRewards.Money > 0)
            {
                rewards.Add(new IntReward
                {
                    Type = RewardType.Money,
                    Value = data.LevelRewards.Money
                });
            }

            if (data.LevelRewards.Premium > 0)
            {
                rewards.Add(new IntReward
                {
                    Type = RewardType.Premium,
                    Value = data.LevelRewards.Premium
                });
            }

            return rewards;
        }

        /// <summary>
        /// Filled by PrepareFirework and read by StartFirework; it is null until the first firework
        /// run.
        /// </summary>
        private EffectConfig[] _effects { get; set; }

        /// <summary>
        /// Builds nine effects. Each gets a color drawn from the fixed palette and a position whose
        /// x and y are each drawn from either -1..0 or 0..1, which spreads the bursts over
        /// different quadrants around the center.
        /// </summary>
        protected void PrepareFirework()
        {
            Color[] colors = {
                new Color(1, 0.92941177f, 0.521568656f),
                new Color(0.59607846f, 0.5137255f, 0.6588235f),
                new Color(0.980392158f, 0.8156863f, 0.627451f),
                new Color(0.870588243f, 0.549019635f, 0.560784340f),
                new Color(0.6901961f, 0.84313726f, 0.909803927f)
            };

            _effects = new[]
            {
                new EffectConfig()
                {
                    EffectColor = colors[Random.Range(0, colors.Length - 1)], Position = new Vector2(Random.Range(-1f, 0f), Random.Range(-1f, 0f))
                },
                new EffectConfig()
                {
                    EffectColor = colors[Random.Range(0, colors.Length - 1)], Position = new Vector2(Random.Range(-0f, 1f), Random.Range(-0f, 1f))
                },
                new EffectConfig()
                {
                    EffectColor = colors[Random.Range(0, colors.Length - 1)], Position = new Vector2(Random.Range(-1f, 0f), Random.Range(-0f, 1f))
                },
                new EffectConfig()
                {
                    EffectColor = colors[Random.Range(0, colors.Length - 1)], Position = new Vector2(Random.Range(-0f, 1f), Random.Range(-1f, 0f))
                },
                new EffectConfig()
                {
                    EffectColor = colors[Random.Range(0, colors.Length - 1)], Position = new Vector2(Random.Range(-0f, 1f), Random.Range(-0f, 1f))
                },
                new EffectConfig()
                {
                    EffectColor = colors[Random.Range(0, colors.Length - 1)], Position = new Vector2(Random.Range(-1f, 0f), Random.Range(-0f, 1f))
                },
                new EffectConfig()
                {
                    EffectColor = colors[Random.Range(0, colors.Length - 1)], Position = new Vector2(Random.Range(-1f, 0f), Random.Range(-1f, 0f))
                },
                new EffectConfig()
                {
                    EffectColor = colors[Random.Range(0, colors.Length - 1)], Position = new Vector2(Random.Range(-0f, 1f), Random.Range(-0f, 1f))
                },
                new EffectConfig()
                {
                    EffectColor = colors[Random.Range(0, colors.Length - 1)], Position = new Vector2(Random.Range(-1f, 0f), Random.Range(-0f, 1f))
                }
            };
        }

        /// <summary>
        /// Waits 0.4 seconds before each effect, so the nine effects appear one after another over
        /// 3.6 seconds.
        /// </summary>
        IEnumerator StartFirework()
        {
            foreach (EffectConfig effect in _effects)
            {
                yield return new WaitForSeconds(0.4f);
                ShowFirework(effect);
            }
        }

        private void ShowFirework(EffectConfig c)
        {
        }
    }
}
