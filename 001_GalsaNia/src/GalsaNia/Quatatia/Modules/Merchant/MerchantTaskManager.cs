using GalsaNia.Quatatia.Park.Simulation;
using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Items.Products.DataTransfer;
using GalsaNia.Core.Service;
using GalsaNia.Core.Game;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Upgrades.Payment;
using GalsaNia.Quatatia.Modules.Effects;
using GalsaNia.Quatatia.Modules.Effects.Messages;
using Newtonsoft.Json.Linq;
using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.User;
using GalsaNia.Core.Application;
using Galsania.Quatatia.Modules.Merchant.ValueObjects;
using Galsania.Quatatia.Modules.Merchant.DataTransfer;
using Galsania.Quatatia.Modules.StartData;

namespace Galsania.Quatatia.Modules.Merchant
{
    /// <summary>
    /// Keeps the client copy of merchant task slots in step with the server and, on each simulation
    /// tick, starts declines for expired offers and generation for empty slots.
    /// </summary>
    public class MerchantTaskManager : InitializableService, IMerchantTaskManager, ISimulationListener
    {
        private MerchantService _service;
        private IProductManager _productManager;
        private MerchantPaymentService _paymentService;
        private IPaymentManager _paymentManager;
        private List<VOMerchantTaskSlot> _taskSlots;
        private ParkSimulator _parkSimulator;
        private IBalanceProvider _balanceProvider;
        private IUserLevelProvider _levelProvider;
        private StartDataManager _startDataManager;

        public MerchantTaskManager(
            IMessageBus bus,
            MerchantService service,
            MerchantPaymentService paymentService,
            IPaymentManager paymentManager,
            IProductManager productManager,
            ParkSimulator parkSimulator,
            IBalanceProvider balanceProvider,
            IUserLevelProvider levelProvider,
            StartDataManager startDataManager)
            : base(bus)
        {
            _startDataManager = startDataManager;
            _service = service;
            _productManager = productManager;
            _parkSimulator = parkSimulator;
            _balanceProvider = balanceProvider;
            _levelProvider = levelProvider;
            _paymentService = paymentService;
            _paymentManager = paymentManager;
        }

        public override int PriorityNum
        {
            get { return 0; }
        }

        protected override IEnumerable<IInitializable> Dependencies
        {
            get
            {
                // The product manager must be ready first, because loading slots looks up product
                // templates for each task.
                yield return _productManager;
            }
        }

        protected override void DeInitializeSelf()
        {
            _service.getMerchantTaskSlots.OnComplete -= getMerchantTaskSlots_OnComplete;
            _service.getMerchantTaskSlots.OnError -= getMerchantTaskSlots_OnError;
            _service.generateMerchantTask.OnComplete -= generateMerchantTask_OnComplete;
            _service.generateMerchantTask.OnError -= generateMerchantTask_OnError;
            _service.acceptMerchantTask.OnComplete -= acceptMerchantTask_OnComplete;
            _service.declineMerchantTask.OnComplete -= declineMerchantTask_OnComplete;
            _service.acceptMerchantTask.OnError -= acceptMerchantTask_OnError;
            _service.declineMerchantTask.OnError -= declineMerchantTask_OnError;
            _parkSimulator.DeregisterSimulationListener(this);
        }

        protected override void InitializeSelf()
        {
            _service.getMerchantTaskSlots.OnComplete += getMerchantTaskSlots_OnComplete;
            _service.getMerchantTaskSlots.OnError += getMerchantTaskSlots_OnError;
            _service.generateMerchantTask.OnComplete += generateMerchantTask_OnComplete;
            _service.generateMerchantTask.OnError += generateMerchantTask_OnError;
            _service.acceptMerchantTask.OnComplete += acceptMerchantTask_OnComplete;
            _service.declineMerchantTask.OnComplete += declineMerchantTask_OnComplete;
            _service.acceptMerchantTask.OnError += acceptMerchantTask_OnError;
            _service.declineMerchantTask.OnError += declineMerchantTask_OnError;
            _parkSimulator.RegisterSimulationListener(this);
            // Seeds the slot list from the cached start data instead of a fresh request; this call
            // is also what marks the service initialized.
            getMerchantTaskSlots_OnComplete(_startDataManager.CachedResponse.Merchant_getMerchantTaskSlots);
        }
        
        private void declineMerchantTask_OnError(WebError error)
        {
        }

        private void acceptMerchantTask_OnError(WebError error)
        {
        }

        private void generateMerchantTask_OnError(WebError error)
        {
        }
        
        private void acceptMerchantTask_OnComplete(AcceptMerchantTaskResponse response)
        {
            if (response.Success)
            {
                VOMerchantTaskSlot slot = _taskSlots.FirstOrDefault(each => each.Id == response.SlotId);
                if (slot != null)
                {
                    // The server's slot JSON overwrites the local slot in place, so views holding
                    // this instance see the new state without a new reference.
                    RemoteServices.Converter.PopulateObject(slot, response.Slot.ToString(), true);
                }
                _levelProvider.GrantedXp(response.GrantedXp);
                foreach (SellProductResponse sellProductResponse in response.ProductsSold)
                {
                    (_productManager as ProductManager).sellProduct_OnComplete(sellProductResponse);
                }
                // Effects are published only for positive amounts, so a task paying no XP or no
                // money shows no floating number.
                if (response.GrantedXp.XpGranted > 0)
                {
                    _bus.Publish(new ShowEffectMessage(this, EffectType.XpGainEffect)
                    {
                        Amount = response.GrantedXp.XpGranted,
                        GameCell = Cell.GetCell(7, -2),
                    });
                }
                if (response.GrantedMoney > 0)
                {
                    _bus.Publish(new ShowEffectMessage(this, EffectType.MoneyGainEffect)
                    {
                        Amount = response.GrantedMoney,
                        GameCell = Cell.GetCell(7, -2),
                    });
                }
            }
        }

        private void declineMerchantTask_OnComplete(DeclineMerchantTaskResponse response)
        {
            if (response.Success)
            {
                int slotId = response.Slot.Value<int>("id");
                VOMerchantTaskSlot slot = _taskSlots.FirstOrDefault(each => each.Id == slotId);
                if (slot != null)
                {
                    RemoteServices.Converter.PopulateObject(slot, response.Slot.ToString(), true);
                }
            }
        }

        private void generateMerchantTask_OnComplete(GenerateMerchantTaskResponse response)
        {
            if (response.Success)
            {
                VOMerchantTaskSlot slot = _taskSlots.FirstOrDefault(each => each.Id == response.SlotId);
                if (slot == null)
                {
                    // A slot id the client has not seen yet is added here rather than dropped, so
                    // a newly unlocked slot still appears.
                    slot = new VOMerchantTaskSlot();
                    _taskSlots.Add(slot);
                }
                // Cleared before populating so the slot can request again later; if the response
                // fails this flag stays true and the slot is never regenerated.
                slot.GenerateRequestStarted = false;
                RemoteServices.Converter.PopulateObject(slot, response.Slot.ToString(), true);
                // Freshly deserialized tasks carry only product ids, so templates must be attached
                // before any view reads task.Product.
                ComplementProductTemplates(slot);
            }
        }
        
        private void getMerchantTaskSlots_OnError(WebError error)
        {
        }

        private void getMerchantTaskSlots_OnComplete(List<VOMerchantTaskSlot> response)
        {
            // The list is replaced wholesale; any slot added earlier through AddNewSlot is lost on
            // reload.
            _taskSlots = response;
            _taskSlots.ForEach((VOMerchantTaskSlot each) =>
            {
                ComplementProductTemplates(each);
            });
            if (!IsInitialized)
                IsInitializedSelf = true;
        }

        public void AdvanceSimulation(ParkState state)
        {
            // no simulation;
        }

        public void UpdateSimulation()
        {
            // Runs every simulation update, so both checks below fire repeatedly until the server
            // response changes the slot.
            foreach (VOMerchantTaskSlot vo in _taskSlots)
            {
                if (vo.ExpiresDelta != null && vo.ExpiresDelta.GetRemainingSeconds() <= 0)
                {
                    // Nothing marks a decline as pending, so an expired slot sends a decline on
                    // every tick until the reply repopulates it.
                    DeclineMerchantTask(vo);
                }
                if (vo.Tasks == null || vo.Tasks.Count == 0)
                {
                    if (!vo.GenerateRequestStarted)
                    {
                        // A slot without cooldown data counts as ready; one still cooling down
                        // waits.
                        if (vo.CooldownExpiresDelta == null || vo.CooldownExpiresDelta.GetRemainingSeconds() <= 0)
                        {
                            GenerateMerchantTask(vo);
                        }
                    }
                }
            }
        }

        public void AddNewSlot(VOMerchantTaskSlot slot)
        {
            // Slots added before the initial load are ignored, since the list does not exist yet.
            if (_taskSlots != null)
            {
                _taskSlots.Add(slot);
            }
        }

        public void AccelerateMerchant(VOMerchantTaskSlot slot)
        {
            // Only a slot still in cooldown can be sped up; once the cooldown has run out this
            // does nothing.
            if (IsExplicitInactiveTask(slot))
            {
                float resetTimeInMinutes = GalsaNia.Quatatia.Services.Const.Get("merchant_task_cooldown");
                float spentTimeInMinutes = resetTimeInMinutes - slot.CooldownExpiresDelta.GetRemainingSeconds() / 60;
                float spentTimePercentage = spentTimeInMinutes / resetTimeInMinutes * 100f;
                // Premium price falls from 20 as the cooldown elapses: 0% spent gives
                // ceil(100/100*20)=20, 50% gives ceil((20-90+100)/100*20)=6, 100% gives
                // ceil((80-180+100)/100*20)=0.
                int price = (int)Math.Ceiling(((0.008 * Math.Pow(spentTimePercentage, 2)) - (1.8 * spentTimePercentage) + 100) / 100 * 20);
                
                IPrice mealPrice = new VOPrice(0, price, Currency.Premium, 0, 0, string.Empty);
                AccelerateMerchantRequest request = new AccelerateMerchantRequest(slot, mealPrice, _paymentService);
                _paymentManager.ExecuteRequest(request);
            }
        }

        public void AcceptMerchantTask(VOMerchantTaskSlot slot)
        {
            _service.AcceptMerchantTask(slot.Id);
        }

        public void DeclineMerchantTask(VOMerchantTaskSlot slot)
        {
            _service.DeclineMerchantTask(slot.Id);
        }

        public void GenerateMerchantTask(VOMerchantTaskSlot slot)
        {
            if (!slot.GenerateRequestStarted)
            {
                // Set before the call so the next tick cannot send a second generate request for
                // the same slot.
                slot.GenerateRequestStarted = true;
                _service.GenerateMerchantTask(slot.Id);
            }
        }

        public int GetActiveTaskCount()
        {
            return _taskSlots != null ? _taskSlots.Where(each => IsActiveTask(each)).Count() : 0;
        }

        public List<VOMerchantTaskSlot> GetActiveTasks()
        {
            return _taskSlots != null ? _taskSlots.Where(each => IsActiveTask(each)).ToList() : new List<VOMerchantTaskSlot>();
        }

        public List<VOMerchantTaskSlot> GetInactiveTasks()
        {
            // Soonest-ready slots come first.
            return _taskSlots != null ? _taskSlots.Where(each => IsExplicitInactiveTask(each)).OrderBy(each => each.CooldownExpiresDelta.GetRemainingSeconds()).ToList() : new List<VOMerchantTaskSlot>();
        }

        private void ComplementProductTemplates(VOMerchantTaskSlot slot)
        {
            // Slots in cooldown have no tasks, so there is nothing to complete.
            if (slot.Tasks == null)
                return;
            foreach (VOMerchantTask task in slot.Tasks)
            {
                task.Product = _productManager.GetTemplate(task.ProductId);
            }
        }

        /// <summary>
        /// True only while a cooldown is running; a slot with no cooldown data is not inactive.
        /// </summary>
        private bool IsExplicitInactiveTask(VOMerchantTaskSlot slot)
        {
            return slot.CooldownExpiresDelta != null && slot.CooldownExpiresDelta.GetRemainingSeconds() > 0;
        }

        private bool IsActiveTask(VOMerchantTaskSlot slot)
        {
            // A slot counts as active only while its offer has time left; an expired offer is
            // excluded even before the server declines it.
            return slot.ExpiresDelta != null && slot.ExpiresDelta.GetRemainingSeconds() > 0;
        }

        public void HandleAccelerationResponse(AccelerateMerchantResponse response)
        {
            if (response.Data != null)
            {
                // The response carries the whole slot, so its id selects which local slot to
                // overwrite.
                int slotId = response.Data.Value<int>("id");
                VOMerchantTaskSlot slot = _taskSlots.FirstOrDefault(each => each.Id == slotId);
                if (slot != null)
                {
                    RemoteServices.Converter.PopulateObject(slot, response.Data.ToString(), true);
                }
            }
        }
    }
}
