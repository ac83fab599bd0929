/*
 * Hires an apprentice the way the hire popup's button does, by sending a BuyEmployeeRequest for
 * the first normal-quality template through IPaymentManager, then checks the employee list,
 * contract length, balance and statistic. The second test lowers the start balance to 399, one
 * below the 400 the hire costs, and expects a PaymentFailMessage and no employee.
 */
using System.Linq;
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Modules.Employees.Payment;
using GalsaNia.Quatatia.Modules.Statistics;
using GalsaNia.Quatatia.Park.Messages;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Payment.Messages;
using Xunit;

namespace GalsaNia.Tests.Game.Jobs {
  public class StaffJobTests {
    /// <summary>
    /// What the hire popup's apprentice button does (EmployeeWindow.OnHireEmployeeNormal).
    /// </summary>
    internal static void HireApprentice(GameRun game) {
      // First throws if no template has normal quality.
      var template = game.Service<IEmployeeManager>().GetTemplates().First(t => t.Quality == EmployeeQuality.QUALITY_NORMAL);
      game.Service<IPaymentManager>().ExecuteRequest(new BuyEmployeeRequest(template, game.Service<EmployeePaymentService>()));
    }

    [Fact]
    public void HiringAnApprenticeAddsAnEmployeeForItsPriceAndContract() {
      using (var game = GameRun.Started(new GameRun())) {
        var employees = game.Service<IEmployeeManager>();
        Assert.Empty(employees.GetEmployees());

        HireApprentice(game);

        Assert.True(game.RunUntil(() => employees.GetEmployees().Any()));
        var employee = employees.GetEmployees().Single();
        Assert.Equal("keeper", employee.Template.Name);
        Assert.False(employee.IsWorking);
        // The contract runs seven days, 604800 seconds; ten seconds of slack cover the time
        // between hiring and this check.
        Assert.InRange(employee.ExpirationTime.GetRemainingSeconds(), 7 * 86400 - 10, 7 * 86400);
        Assert.Equal(5000 - 400, game.Service<IBalanceProvider>().Balance.GetBalance(Currency.Default));
        Assert.Equal(1, game.Service<IStatistics>().GetStatValue("employees_apprentice_hired"));
      }
    }

    [Fact]
    public void AnApprenticeThePlayerCantAffordIsNotHired() {
      using (var game = GameRun.Started(new GameRun(data => data.Replace("\"balance\": 5000", "\"balance\": 399")))) {
        var failed = false;
        game.Bus.Subscribe<PaymentFailMessage<BuyEmployeeResponse>>(m => failed = true);

        HireApprentice(game);

        // Checked without running the game: the failure is already published while ExecuteRequest
        // runs.
        Assert.True(failed);
        // Runs up to three seconds and expects the employee list to stay empty throughout.
        Assert.False(game.RunUntil(() => game.Service<IEmployeeManager>().GetEmployees().Any(), 3));
        Assert.Equal(399, game.Service<IBalanceProvider>().Balance.GetBalance(Currency.Default));
      }
    }
  }
}
