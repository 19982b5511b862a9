/*
 * Checks that SetJwt raises ConfigurationChanged once with the new value and that the value
 * persists. A second instance made through the non-public constructor reads it back.
 */
using System;
using System.Collections.Generic;
using Ixdaria.Rexcel.Common.Config;
using Xunit;

namespace Rexcel.Tests
{
    [Collection("api")]
    public class ConfigurationTests
    {
        [Fact]
        public void ChangedSettingIsAnnouncedAndSurvivesAReload()
        {
            var changes = new List<ConfigurationChangedEventArgs>();
            EventHandler<ConfigurationChangedEventArgs> listener = (sender, e) => changes.Add(e);
            Configuration.Instance.ConfigurationChanged += listener;
            Configuration.Instance.SetJwt("jwt-1");
            // Unsubscribed at once, so later changes in other tests do not reach this list.
            Configuration.Instance.ConfigurationChanged -= listener;

            Assert.Equal(ConfigurationName.Jwt, Assert.Single(changes).Name);
            Assert.Equal("jwt-1", changes[0].Value.ToString());
            // true allows the non-public constructor, giving a fresh instance that must load the
            // saved value.
            var reloaded = (Configuration)Activator.CreateInstance(typeof(Configuration), true);
            Assert.Equal("jwt-1", reloaded.GetJwt());
        }
    }
}
