/*
 * Declares customer orders. A manager prices and rewards a task slot, assigns and unassigns
 * customers, and completes or declines tasks. A slot holds the wanted product, a nullable target,
 * a declinable flag and the assigned customer.
 */
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Payment;

namespace GalsaNia.Quatatia.Modules.Customers
{
    public interface ICustomerManager
    {
        IPrice GetSellPrice (ICustomerTaskSlot slot);

        int GetXpReward (ICustomerTaskSlot slot);

        void AssignCustomer (CustomerModule customer);

        void UnassignCustomer (CustomerModule customer);
            
        void CompleteCustomerTask (ICustomerTaskSlot Slot);

        void DeclineCustomerTask (ICustomerTaskSlot Slot);
    }

    public interface ICustomerTaskSlot
    {
        int Id { get; set; }

        bool Declinable { get; set; }

        bool HasTask ();

        int? Target { get; set; }

        IProductTemplate Product { get; set; }

        CustomerModule AssignedCustomer { get; set; }

        bool MayFulfill ();

        bool HasSomeProducts ();
    }
}
