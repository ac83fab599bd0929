/*
 * Shows one of four statistics panels (achievements, animals, buildings, productions) inside a
 * window, switched by UI toggles. registerServices looks up the services that every handler below
 * depends on, so it has to run before any toggle handler fires. Each handler ignores the toggle
 * being switched off, calls ShowStatistic so that only its own panel is active, and then refreshes
 * that panel with data from the services and the current park instance's entities.
 * ShowAchievements is the one handler that does not switch panels: it publishes a bus message that
 * opens a separate achievement window.
 */
using UnityEngine;
using GalsaNia.Quatatia.Modules.Windows;
using UnityEngine.UI;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Services;
using System;
using GalsaNia.Quatatia.Modules.Items;
using GalsaNia.Assets.Quatatia.Modules.Statistics.Scripts;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.Factories;
using GalsaNia.Core.Messages;
using Newtonsoft.Json;
using GalsaNia.Core;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Modules.Jobs;
using GalsaNia.Quatatia.Modules.Visitors;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Achievements;
using GalsaNia.Quatatia.Modules.Statistics;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.User;


namespace GalsaNia.Quatatia.Modules.Statistics.Scripts
{
    public class StatisticsWindow : BaseWindow
    {
        /// <summary>
        /// Public so Unity can assign them. ShowStatistic deactivates all four panels on every
        /// call, so each of them must be assigned.
        /// </summary>
        public AchievementStatistics Achievements;
        public AnimalsStatistics Animals;
        public BuildingsStatistics Buildings;
        public ProductStatistics Productions;

        /// <summary>
        /// Null until registerServices runs. The Show handlers use these services without checking
        /// for null.
        /// </summary>
        IInstanceManager _instanceManager;
        Cards.ICardManager _cards;
        IStatistics _statistics;
        IUserLevelProvider _user;
        Achievements.IAchievementManager _achievements;
        IProductManager _productManager;
        IFactoryManager _factoryManager;
        
        /// <summary>
        /// Type of statistics
        /// </summary>
        enum StatisticType
        {
            /// <summary>
            /// ShowStatistic maps each value to one panel. A new value needs its own case there,
            /// because the switch has no default and would leave every panel hidden.
            /// </summary>
            Achievements,
            Animals,
            Buildings,
            Productions
        }

        /// <summary>
        /// Get Services
        /// </summary>
        protected override void registerServices()
        {
            // The base call runs first. The lookups below use _serviceLocator, which this class
            // never assigns itself.
            base.registerServices();

            _instanceManager = _serviceLocator.GetService<IInstanceManager>();
            _cards = _serviceLocator.GetService<Cards.ICardManager>();
            _statistics = _serviceLocator.GetService<IStatistics>();
            _user = _serviceLocator.GetService<IUserLevelProvider>();
            _achievements = _serviceLocator.GetService<Achievements.IAchievementManager>();
            _productManager = _serviceLocator.GetService<IProductManager>();
            _factoryManager = _serviceLocator.GetService<IFactoryManager>();
        }

        /// <summary>
        /// Show Park Achievement Statistics
        /// </summary>
        public void ShowParkAchievementStatistics(Toggle t)
        {
            // A toggle's value-changed event also fires when the toggle turns off. Returning in
            // that case means only the toggle being switched on changes the panel and triggers a
            // refresh.
            if (!t.isOn)
                return;

            // The panel is made active before its refresh runs, so the refresh always works on a
            // visible panel.
            ShowStatistic(StatisticType.Achievements);

            // The park statistics read entities from _instanceManager.Current, not from the own
            // park. The achievement list is refreshed separately, straight from the achievement
            // manager.
            Achievements.RefreshParkStatistics(_statistics, _instanceManager.Current.EntityManager, _user);
            Achievements.RefreshAchievements(_achievements);
        }

        #region EDIT
        /// <summary>
        /// Show Animals Overview
        /// </summary>
        public void ShowAnimalsOverview(Toggle t)
        {
            if (!t.isOn)
                return;

            ShowStatistic(StatisticType.Animals);

            // The animals panel gets the stats service, the animal factory, the ANIMALS entities
            // of the current instance and the card manager.
            Animals.Refresh(
                _statistics,
                _factoryManager.GetFactory<AnimalFactory>(),
                _instanceManager.Current.EntityManager.GetEntitiesOfType(GameEntityTypeZoo.ANIMALS), _cards);
        }

        /// <summary>
        /// Show Objects Statistics
        /// </summary>
        public void ShowObjectsStatistics(Toggle t)
        {
            if (!t.isOn)
                return;

            ShowStatistic(StatisticType.Buildings);

            // The buildings panel uses no statistics at all, only every card plus the BUILDINGS
            // entities of the current instance.
            Buildings.Refresh(_cards.GetCards(), _instanceManager.Current.EntityManager.GetEntitiesOfType(GameEntityTypeZoo.BUILDINGS));
        }

        /// <summary>
        /// Show Productions Statistics
        /// </summary>
        public void ShowProductionsStatistics(Toggle t)
        {
            if (!t.isOn)
                return;

            ShowStatistic(StatisticType.Productions);

            Productions.Refresh(_statistics, _productManager);
        }

        /// <summary>
        /// Show one statistic
        /// </summary>
        private void ShowStatistic(StatisticType type)
        {
            // All four panels are hidden first, and the switch then enables exactly one. A known
            // type therefore always ends with a single visible panel.
            Achievements.gameObject.SetActive(false);
            Animals.gameObject.SetActive(false);
            Buildings.gameObject.SetActive(false);
            Productions.gameObject.SetActive(false);

            switch (type)
            {
                case StatisticType.Achievements:
                    Achievements.gameObject.SetActive(true);
                    break;
                case StatisticType.Animals:
                    Animals.gameObject.SetActive(true);
                    break;
                case StatisticType.Buildings:
                    Buildings.gameObject.SetActive(true);
                    break;
                case StatisticType.Productions:
                    Productions.gameObject.SetActive(true);
                    break;
            }
        }

        /// <summary>
        /// Show Achievements
        /// </summary>
        public void ShowAchievements(Toggle t)
        {
            // Only the toggle's on state publishes the message. The panels stay as they are, and
            // the Navigate message asks for AchievementWindow to be shown fully modal.
            if (t.isOn)
                _bus.Publish(new Navigate(this, typeof(Achievements.Scripts.AchievementWindow), NavigateAction.Show, WindowMode.FullyModal));
        }
        #endregion
    }
}
