using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

namespace GalsaNia.Tests.Game.Jobs {
  /// <summary>The local reminders to come back, as the device's notification service logs them.</summary>
  public class ReminderJobTests {
    [Fact]
    public void GoingToTheBackgroundSchedulesTheLoginRemindersAndComingBackCancelsThem() {
      var console = Console.Out;
      var log = new StringWriter();
      Console.SetOut(TextWriter.Synchronized(log));
      try {
        using (var game = GameRun.Started(new GameRun())) {
          var start = log.ToString().Length;
          PlayerLoop.Pause(true);
          var now = DateTime.Now;
          var scheduled = Regex.Matches(log.ToString().Substring(start), "Local notification (\\d+) .*loginreminder(\\d+).* at (.+)").Cast<Match>().ToList();
          Assert.Equal(new[] { 1, 2, 3, 4, 5, 6, 7, 8 }, scheduled.Select(each => int.Parse(each.Groups[1].Value)));
          Assert.Equal(new[] { 1, 2, 3, 5, 7, 10, 14, 60 }, scheduled.Select(each => int.Parse(each.Groups[2].Value)));
          foreach (var each in scheduled) {
            var fires = DateTime.ParseExact(each.Groups[3].Value.Trim(), "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            Assert.InRange((fires - now.AddDays(int.Parse(each.Groups[2].Value))).TotalSeconds, -60, 60);
          }

          start = log.ToString().Length;
          PlayerLoop.Pause(false);
          var cancelled = Regex.Matches(log.ToString().Substring(start), "Local notification (\\d+) cancelled").Cast<Match>();
          Assert.Equal(new[] { 1, 2, 3, 4, 5, 6, 7, 8 }, cancelled.Select(each => int.Parse(each.Groups[1].Value)));
        }
      } finally {
        Console.SetOut(console);
      }
    }
  }
}
