using System.Linq;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Modules.Employees.Assignment;
using GalsaNia.Quatatia.Modules.Employees.Payment;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Items.Production;
using GalsaNia.Quatatia.Modules.Items.Production.Scripts;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Statistics;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Payment;
using Xunit;

namespace GalsaNia.Tests.Game.Jobs {
  public class EmployeeJobTests {
    /// <summary>
    /// The employee as the server has it; the manager takes the answer as well and keeps its record's character and workplace on the new record.
    /// </summary>
    static VOEmployee ServerEmployee(GameRun game) {
      // The answer comes in a callback; RunUntil runs frames until it has arrived.
      GetEmployeeDataResponse answer = null;
      game.Service<EmployeeService>().getEmployeeData.Call(each => answer = each, null);
      Assert.True(game.RunUntil(() => answer != null));
      // Single: the server must hold exactly one employee.
      return answer.Employees.Single();
    }

    static VOEmployee Employee(GameRun game, System.Func<VOEmployee, bool> ready) {
      VOEmployee employee = null;
      // The assignment inside the condition keeps the last employee read, so the one returned is
      // the one that passed the check.
      Assert.True(game.RunUntil(() => (employee = (VOEmployee)game.Service<IEmployeeManager>().GetEmployees().SingleOrDefault()) != null && ready(employee)));
      return employee;
    }

    /// <summary>
    /// What the employee window does for a workplace: the first of its assignment modules that accepts the worker takes it.
    /// </summary>
    static void Assign(GameRun game, GameEntity place) {
      var employee = Employee(game, each => each.Entity != null);
      // First throws if no module on the workplace accepts the worker.
      place.GetModules<IWorkerAssignmentModule>().First(each => each.CouldAccept(employee.Entity) == HasJobResultType.Accept).Assign(employee);
      var id = place.GetModule<ParkObjectDataProvider>().Id;
      // The client must show the worker at this workplace's id first; then the server's record is
      // checked for the same id.
      Assert.True(game.RunUntil(() => employee.IsWorking && employee.WorkingPlaceId == id));
      Assert.Equal(id, ServerEmployee(game).WorkingPlaceId);
    }

    [Fact]
    public void AnApprenticeIsAssignedToABuildingAndAnEnclosureAndReleasedAgain() {
      using (var game = GameRun.Started(new GameRun())) {
        var employees = game.Service<IEmployeeManager>();
        StaffJobTests.HireApprentice(game);
        var bakery = UpgradeJobTests.Bakery(game).Owner;
        // The bakery's production overview opens its first worker slot (ProductionOverview.RefreshEmployeeSlots).
        bakery.GetModule<ProductionEntityModule>().MaxWorkers = 1;

        Assign(game, bakery);
        // The production overview's release button.
        var employee = Employee(game, each => each.Assignment != null);
        // The release goes through the manager; the client's and the server's records must both
        // stop working.
        employees.UnassignEmployee(employee);
        Assert.True(game.RunUntil(() => !employee.IsWorking));
        Assert.False(ServerEmployee(game).IsWorking);

        // The park holds exactly one enclosure, which becomes the second workplace.
        Assign(game, game.Service<IInstanceManager>().Own.EntityManager.GetEntitiesOfType(GameEntityTypeZoo.ENCLOSURES).Single());
        Assert.Equal(GameEntityTypeZoo.ENCLOSURES, Employee(game, each => true).WorkingEntityType);
      }
    }

    [Fact]
    public void TheBakerysOverviewShowsItsWorkerInASlotWithoutABonusText() {
      using (var game = GameRun.Started(new GameRun())) {
        StaffJobTests.HireApprentice(game);
        var bakery = UpgradeJobTests.Bakery(game);
        // Without an open slot, no assignment module of the bakery would accept the worker.
        bakery.Owner.GetModule<ProductionEntityModule>().MaxWorkers = 1;
        Assign(game, bakery.Owner);
        // The production window's overview as the scene holds it; its worker slots have no bonus text.
        var overview = Scene.Build<ProductionOverview>();
        overview.ConversionList = Scene.Build<SwipeListConfig>(overview.transform);
        overview.ConversionList.ContentWrapper = BoosterWindowJobTests.Part<UpdatableWrapContent>(overview.ConversionList);
        overview.ConversionList.ItemPrefab = Scene.Build<ProductConversionViewModel>().gameObject;
        overview.EmployeeSlots = Scene.Build<ListConfig>(overview.transform);
        var slot = Scene.Build<ProductionEmployeeViewModel>();
        // No bonus text is set, so SetData must fill the slot without one.
        slot.Benefit = null;
        overview.EmployeeSlots.ItemPrefab = slot.gameObject;
        overview.gameObject.SetActive(true);

        // The overview gets the bakery and its product conversions, as the production window
        // passes them.
        overview.SetData(bakery, game.Service<IProductionManager>().GetProductConversionsForBuilding(bakery.Template.id));

        var worker = overview.GetComponentsInChildren<ProductionEmployeeViewModel>().First();
        Assert.NotNull(worker.Slot.AssignedEmployee);
        // The slot's image is shown for the assigned worker.
        Assert.True(worker.Image.gameObject.activeSelf);
      }
    }

    [Fact]
    public void AWalkingWorkerKeepsOneCharacterWhenTheStaffIsLoadedAgain() {
      using (var game = GameRun.Started(new GameRun())) {
        StaffJobTests.HireApprentice(game);
        Employee(game, each => each.Entity != null);
        // Asking the server makes the manager take its answer too: the staff loaded again.
        ServerEmployee(game);

        // Simulation updates give a record without a character a new one.
        game.RunUntil(() => false, 1);
        var characters = game.Service<IInstanceManager>().Own.EntityManager.GetEntities().Where(each => each.GetModule<EmployeeDataProvider>() != null);
        // Only one entity carries an employee's data, and it is the same module the record points
        // to.
        Assert.Same(characters.Single().GetModule<EmployeeDataProvider>(), Employee(game, each => true).Entity);
      }
    }

    [Fact]
    public void AnExpertIsHiredForItsPremiumPrice() {
      using (var game = GameRun.Started(new GameRun())) {
        var employees = game.Service<IEmployeeManager>();

        // The hire popup's expert button (EmployeeWindow.OnHireEmployeeExpert).
        var template = employees.GetTemplates().First(t => t.Quality == EmployeeQuality.QUALITY_EXPERT);
        ShowPopupMessage confirm = null;
        game.Bus.Subscribe<ShowPopupMessage>(m => confirm = m);
        game.Service<IPaymentManager>().ExecuteRequest(new BuyEmployeeRequest(template, game.Service<EmployeePaymentService>()));
        // Clicking the confirmation popup sends the purchase.
        Popup.Click(confirm);

        Assert.True(game.RunUntil(() => employees.GetEmployees().Any()));
        Assert.Equal(EmployeeQuality.QUALITY_EXPERT, employees.GetEmployees().Single().Template.Quality);
        // The expert costs 20 of the 100 premium currency.
        Assert.Equal(100 - 20, game.Service<IBalanceProvider>().Balance.GetBalance(Currency.Premium));
        Assert.Equal(1, game.Service<IStatistics>().GetStatValue("employees_expert_hired"));
        // The server's record uses base employee 2, the expert template.
        Assert.Equal(2, ServerEmployee(game).BaseEmployeeId);
      }
    }
  }
}
