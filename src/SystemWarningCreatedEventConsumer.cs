/*
 * Adds a plugin licence notice to the admin system warnings whenever that list is being built,
 * taking the text from the plugin's GetMessageAboutLicenceAsync. Nothing is added when the message
 * is null or empty.
 */
using Nop.Services.Events;
using Nop.Web.Areas.Admin.Models.Common;

namespace MelveVo.Plugin.Misc.CMSManager
{
    /// <summary>
    /// Represents a "system warning created" event consumer
    /// </summary>
    public class SystemWarningCreatedEventConsumer : IConsumer<SystemWarningCreatedEvent>
    {
        #region Fields

        private readonly TestDataPlugin _plugin;

        #endregion

        #region Ctor

        public SystemWarningCreatedEventConsumer(TestDataPlugin plugin)
        {
            _plugin = plugin;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Handle "system warning created" event
        /// </summary>
        /// <param name="eventMessage">Event</param>
        public async Task HandleEventAsync(SystemWarningCreatedEvent eventMessage)
        {
            var message = await _plugin.GetMessageAboutLicenceAsync();
            if (string.IsNullOrEmpty(message))
                return;

            // The text is prefixed with PluginLog.SystemName and flagged DontEncode, so the
            // warning is shown without HTML encoding.
            eventMessage.SystemWarnings.Add(new SystemWarningModel
            {
                Level = SystemWarningLevel.CopyrightRemovalKey,
                Text = $"{PluginLog.SystemName}: {message}",
                DontEncode = true
            });
        }

        #endregion
    }
}
