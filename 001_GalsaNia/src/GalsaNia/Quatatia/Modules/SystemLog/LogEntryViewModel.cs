/*
 * Shows one log entry as a formatted date and a localized message in two UI Text fields. Assigning
 * Data redraws the row immediately.
 */
namespace GalsaNia.Quatatia.Modules.SystemLog
{
    using System;
    using UnityEngine.UI;
    using GalsaNia.Quatatia.Services;

    public class LogEntryViewModel : ViewModelBehavior
    {
        private ILogEntry _data;

        public Text Date;
        public Text Message;

        private ILocalization _loca;

        protected override void registerServices()
        {
            base.registerServices();
            _loca = _serviceLocator.GetService<ILocalization>();
        }

        public ILogEntry Data
        {
            get { return _data; }
            set
            {
                _data = value;
                Refresh();
            }
        }

        /// <summary>
        /// Always activates the object, even for null data, so a cleared row stays visible with
        /// empty texts.
        /// </summary>
        private void Refresh()
        {
            gameObject.SetActive(true);
            if(Data == null)
            {
                Date.text = string.Empty;
                Message.text = string.Empty;
            }
            else
            {
                Date.text = String.Format("{0:dd.MM.yyyy HH:mm}", _data.Created);
                // Builds the localization key from the notification type: for example, type
                // "login" gives "system_notification_login_content". ParsedParams are passed along
                // and may be null.
                string messageFormat = "system_notification_" + _data.Type + "_content";
                string message = Loca.Get(messageFormat, _data.ParsedParams);
                Message.text = message;
            }
        }
    }
}
