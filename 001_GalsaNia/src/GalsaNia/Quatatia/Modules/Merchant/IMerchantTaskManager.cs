/*
 * Declares the operations on merchant task slots: accepting, declining, generating and
 * accelerating a task, adding a new slot, and reading the active and inactive slots or the number
 * of active tasks.
 */
using System.Collections.Generic;
using Galsania.Quatatia.Modules.Merchant.ValueObjects;

namespace Galsania.Quatatia.Modules.Merchant
{
	public interface IMerchantTaskManager
	{
		void AccelerateMerchant ( VOMerchantTaskSlot slot );
		
		void AcceptMerchantTask ( VOMerchantTaskSlot slot );
		
		void AddNewSlot ( VOMerchantTaskSlot slot );
		
		void DeclineMerchantTask ( VOMerchantTaskSlot slot );
		
		void GenerateMerchantTask ( VOMerchantTaskSlot slot );
		
		int GetActiveTaskCount ();
		
		List<VOMerchantTaskSlot> GetActiveTasks ();
		
		List<VOMerchantTaskSlot> GetInactiveTasks ();
	}
}
