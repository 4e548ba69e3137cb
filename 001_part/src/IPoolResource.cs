/*
 * Contract for pooled resources: a file path and a call that returns them to their pool.
 */
using UnityEngine;

public interface IPoolResource
{
	string ResourceFilePath
	{
		get;
		set;
	}

	void return_to_pool(bool send_to_recycling = false);
}
