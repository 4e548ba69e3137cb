using UnitTest;
using UnityEngine;

/// <summary>
/// NOTE: This tests methods that should only be used with Android.  Not different behavior for other environments.
/// </summary>
public class DeviceUtilities_UnitTest : TestCase
{
	#region UnitTest Methods

	/// <summary>
	/// Passes only where both identifiers come back non-empty.
	/// </summary>
	[UnitTestMethod]
	public void test_id_retrieval_methods()
	{
		// Vendor
		string vendor_id = DeviceUtilities.get_vendor_id();
		Assert.isTrue(!string.IsNullOrEmpty(vendor_id));

		// Unique device identifier
		string udid = DeviceUtilities.get_system_info_device_unique_identifier();
		Assert.isTrue(!string.IsNullOrEmpty(udid));
	}

	[UnitTestMethod]
	public void test_storage_methods()
	{
		// External/Internal Storage Paths
		string external_storage_path = DeviceUtilities.get_external_storage_path();
		Assert.isTrue(!string.IsNullOrEmpty(external_storage_path));
		string internal_storage_path = DeviceUtilities.get_internal_storage_path();
		Assert.isTrue(!string.IsNullOrEmpty(internal_storage_path));

		// Available/Total space from/of path respectively
		long available_space = DeviceUtilities.get_available_space(internal_storage_path);
		// Only positivity is checked, so this fails on a device reporting zero free space.
		Assert.isTrue(available_space > 0);
		long total_space = DeviceUtilities.get_total_space(internal_storage_path);
		Assert.isTrue(total_space > 0);

		// is_enough_space_available
		bool result = DeviceUtilities.is_enough_space_available(internal_storage_path, 1);	// 1 byte required.
		Assert.isTrue(result);
	}

	#endregion // UnitTest Methods
}
