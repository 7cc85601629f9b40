/*
 * Allocates 100000 persistent positions and velocities, each velocity starting at (0, 10, 0). When
 * execJobSystem is set, each update moves every position by velocity times frame time in a
 * Burst-compiled parallel job. Each update first completes the job scheduled in the one before, so
 * a job spans at most one frame.
 */
using Rensaren.GameFrame;
using UniRx;
using UnityEngine;
using Unity.Jobs;
using Unity.Collections;
using Unity.Burst;

namespace App
{
class JobSystemTest : LauncherCartridgeBase<JobSystemTest>
{
	private const int _count = 100000;

	NativeArray<Vector3> position;
	NativeArray<Vector3> velocity;

	bool bStart = false;
	JobHandle jobHandle;

	public bool execJobSystem = false;

	public override void Register()
	{
		Entry(_firstTimeInitialize, _initialize, null,null,null,null,null, _update);

		position = new NativeArray<Vector3>(_count, Allocator.Persistent);
		velocity = new NativeArray<Vector3>(_count, Allocator.Persistent);

		for(int i = 0 ; i < velocity.Length ; i++)
		{
			velocity[i] = new Vector3(0, 10, 0);
		}
	}

	private void _firstTimeInitialize(Unit _unit)
	{
	}

	private void _initialize(bool fromPool)
	{
	}

	private VelocityJob vjob;

	protected override void OnDestroy() 
	{
		base.OnDestroy();

		// The job must be completed before the arrays it writes are disposed.
		jobend();

		if(position.IsCreated)
		{
			position.Dispose();
		}

		if(velocity.IsCreated)
		{
			velocity.Dispose();
		}
	}

	private void jobend()
	{
		// bStart stops Complete being called when no job was scheduled.
		if(bStart)
		{
			jobHandle.Complete();

			bStart = false;
		}
	}


	private void _update(float deltaTime)
	{
		jobend();

		if(execJobSystem)
		{
			vjob = new VelocityJob()
				{
					deltaTime = Time.deltaTime,
					position = position,
					velocity = velocity
				};

			jobHandle = vjob.Schedule(_count, 0);
			bStart = true;
		}
	}

	[BurstCompile]
	private struct VelocityJob : IJobParallelFor
	{
		[ReadOnly]
		public NativeArray<Vector3> velocity;
		public NativeArray<Vector3> position;
		
		[ReadOnly]
		public float deltaTime;

		public void Execute(int i)
		{
			position[i] = (position[i] + velocity[i] * deltaTime);
		}
	}
}
}
