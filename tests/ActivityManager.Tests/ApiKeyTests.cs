/*
 * Checks EncryptionService's key against an injected clock: it is valid at a fixed time and
 * invalid one second after Settings.ValidFor has passed. It also checks that DataEncrypt and
 * DataDecrypt round-trip a text several AES blocks long. Parallel tests are disabled for the whole
 * assembly because tests swap static state such as this clock.
 */
using System;
using FenmeDor.Authentication;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ActivityManager.Tests
{
    public class ApiKeyTests
    {
        class FixedCalendar : ICalendar
        {
            public DateTime UtcNow { get; set; }
        }

        [Fact]
        public void KeyIsValidNowAndExpiresAfterValidFor_DataRoundTrips()
        {
            var calendar = new FixedCalendar { UtcNow = new DateTime(2026, 12, 10, 12, 0, 0, DateTimeKind.Utc) };
            // Calendar is static and shared, so the previous clock is restored in the finally
            // block for later tests.
            var previous = EncryptionService.Calendar;
            EncryptionService.Calendar = calendar;
            try
            {
                var key = EncryptionService.GetKey();
                Assert.True(EncryptionService.ValidateKey(key));

                // Moves the clock to issue time plus ValidFor plus one second, just past the
                // validity window.
                calendar.UtcNow = calendar.UtcNow.Add(Settings.ValidFor).AddSeconds(1);
                Assert.False(EncryptionService.ValidateKey(key));

                var text = "Activity Manager – a longer text over several AES blocks";
                var cipher = EncryptionService.DataEncrypt(text);
                Assert.NotEqual(text, cipher);
                Assert.Equal(text, EncryptionService.DataDecrypt(cipher));
            }
            finally
            {
                EncryptionService.Calendar = previous;
            }
        }
    }
}
