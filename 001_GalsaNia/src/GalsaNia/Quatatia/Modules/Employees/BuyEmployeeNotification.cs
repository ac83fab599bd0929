/*
 * Popup that offers hiring an apprentice or an expert and fills its two price displays from the
 * employee manager's templates. registerServices fetches the manager and must run before Init,
 * which reads the templates. The notification data passed in is ignored. The hire buttons and what
 * they do are supplied by whoever opens the popup.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Scripts;
using GalsaNia.Quatatia.Payment;

namespace GalsaNia.Quatatia.Modules.Employees
{
    public class BuyEmployeeNotification : AbstractNotification<BuyEmployeeNotificationData>  {
        /// <summary>
        /// show the normal (apprentize) price in the normal button
        /// </summary>
        public PriceDisplayConfig NormalPrice;
        /// <summary>
        /// show the expert (journeyman) price in the expert button
        /// </summary>
        public PriceDisplayConfig ExpertPrice;

        #region View State

        private IEmployeeManager _employeeManager;
        /// <summary>
        /// Cached in Init. The same sequence is searched once per price display.
        /// </summary>
        private IEnumerable<IEmployeeTemplate> _templates;

        #endregion

        protected override void registerServices() {
            base.registerServices();
            _employeeManager = _serviceLocator.GetService<IEmployeeManager>();
        }

        /// <summary>
        /// Left empty on purpose: every value the popup shows comes from the templates, not from
        /// the data object.
        /// </summary>
        protected override void ProcessData(BuyEmployeeNotificationData data) {
            // we don't use the data.
        }

        protected override void Init() {
            base.Init();
            _templates = _employeeManager.GetTemplates();

            if (NormalPrice != null) {
                // First throws if no template has this quality. A manager without a normal or
                // expert template therefore breaks Init for a wired display.
                NormalPrice.Price = _templates.First(t => t.Quality == EmployeeQuality.QUALITY_NORMAL).Price;
            }
            if (ExpertPrice != null) {
                ExpertPrice.Price = _templates.First(t => t.Quality == EmployeeQuality.QUALITY_EXPERT).Price;
            }
        }
    }
}
