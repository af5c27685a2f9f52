/*
 * Wraps a WelbeVio shared-memory handle with read and write loops that retry, wait and can be
 * cancelled, and adds threaded calls that report back through delegates. Initialize must run
 * first. It initializes the native library only when InitCheck reports it is not yet set up, then
 * creates the area with the id and sizes a subclass supplies. A write first drains the read side
 * through MemClear, then loops on MemWrite; a read loops on MemRead until text arrives. Every loop
 * polls the shared ForceExit flag, and the endless read also polls PollingSuspend; ThreadExit and
 * SuspendReadInfinite raise these for a while, then lower them.
 */
using System;
using System.Text;
using System.Threading;

namespace Pelranix.Common.CommonMemory
{
	/// <summary>
	/// Adds retry, wait and abort logic over one WelbeVio handle. Subclasses supply the area id and
	/// the two buffer sizes.
	/// </summary>
	public abstract class PelranixComnMemBase
	{
		/// <summary>
		/// Passed to every WelbeVio.Write call as its overWrite argument.
		/// </summary>
		private bool overWrite = true;

		public bool OverWrite
		{
			get { return overWrite; }
			set { overWrite = value; }
		}

		/// <summary>
		/// A negative value, the default -1, makes WelbeVio.Write call the plain native write; zero
		/// or more selects the Ex variant and passes this as its wait time. ExclusiveTimeRead does
		/// the same for reads.
		/// </summary>
		private int exclusiveTimeWrite = -1;
		public int ExclusiveTimeWrite
		{
			get { return exclusiveTimeWrite; }
			set { exclusiveTimeWrite = value; }
		}

		private int exclusiveTimeRead = -1;
		public int ExclusiveTimeRead
		{
			get { return exclusiveTimeRead; }
			set { exclusiveTimeRead = value; }
		}

		protected WelbeVio comnMem = new WelbeVio();

		/// <summary>
		/// Defaults for the retry loops; MemClear always uses the read pair directly rather than
		/// the properties below.
		/// </summary>
		protected const int DEFAULT_READ_RETRY_WAIT_TIME = 100;
		protected const int DEFAULT_READ_RETRY_COUNT = 10;
		protected const int DEFAULT_WRITE_RETRY_WAIT_TIME = 200;
		protected const int DEFAULT_WRITE_RETRY_COUNT = 5;


		private int readRetryWaitTime = DEFAULT_READ_RETRY_WAIT_TIME;
		public int ReadRetryWaitTime
		{
			get { return readRetryWaitTime; }
			set { readRetryWaitTime = value; }
		}

		private int readRetryCount = DEFAULT_READ_RETRY_COUNT;
		public int ReadRetryCount
		{
			get { return readRetryCount; }
			set { readRetryCount = value; }
		}

		private int writeRetryWaitTime = DEFAULT_WRITE_RETRY_WAIT_TIME;
		public int WriteRetryWaitTime
		{
			get { return writeRetryWaitTime; }
			set { writeRetryWaitTime = value; }
		}

		private int writeRetryCount = DEFAULT_WRITE_RETRY_COUNT;
		public int WriteRetryCount
		{
			get { return writeRetryCount; }
			set { writeRetryCount = value; }
		}

		/// <summary>
		/// Polled by every retry loop; when true, a loop stops after its current attempt and
		/// reports failure. ThreadExit sets and clears it.
		/// </summary>
		private bool fourceExit = false;
		protected bool ForceExit
		{
			get { return fourceExit; }
			set { fourceExit = value; }
		}
		/// <summary>
		/// Stops only the MemReadInfinite loop; SuspendReadInfinite sets and clears it.
		/// </summary>
		private bool pollingSuspend = false;
		protected bool PollingSuspend
		{
			get { return pollingSuspend; }
			set { pollingSuspend = value; }
		}

		protected abstract string GetId();
		protected abstract int GetWriteMemSize();
		protected abstract int GetReadMemSize();

		public PelranixComnMemBase()
		{
		}

		public PelranixComnMemBase(int readRetryWaitTime, int readRetryCount, int writeRetryWaitTime, int writeRetryCount)
		{
			this.readRetryWaitTime = readRetryWaitTime;
			this.readRetryCount = readRetryCount;
			this.writeRetryWaitTime = writeRetryWaitTime;
			this.writeRetryCount = writeRetryCount;
		}

		/// <summary>
		/// Returns false if the native Init or Create fails; a negative value from Create counts as
		/// failure.
		/// </summary>
		public bool Initialize()
		{
			bool initHere = !comnMem.InitCheck();
			if (initHere)
			{
				if (!comnMem.Init())
				{
					return false;
				}
			}

			int ret = comnMem.Create(GetId(), GetWriteMemSize(), GetReadMemSize());
			if (ret < 0)
			{
				// Undoes the Init above when Create fails, so a failed Initialize leaves no open
				// library state from this call; an Init done by another instance stays.
				if (initHere)
				{
					comnMem.Finish();
				}
				return false;
			}

			return true;
		}

		/// <summary>
		/// Releases the handle, then finishes the library, calling Finish even if Release fails;
		/// returns true only if both succeed. Finish runs whether or not this instance did the
		/// Init.
		/// </summary>
		public bool Finalize()
		{
			bool ret1 = comnMem.Release();
			bool ret2 = comnMem.Finish();
			return ret1 & ret2;
		}

		/// <summary>
		/// Reads and discards data until a read returns zero or more, ForceExit is set, or the
		/// fixed default limit is passed. After the 11th failed read i is 11, so there are at most
		/// 11 reads and 10 sleeps of 100 ms. Unlike MemReadRetry, a result of zero ends this loop.
		/// </summary>
		protected void MemClear()
		{
			int i = 0;
			StringBuilder readData = new StringBuilder(comnMem.GetMemSizeRead());
			while (true)
			{
				int readResult = MemRead(ref readData);
				if ((readResult >= 0) || ForceExit)
				{
					break;
				}
				i++;
				if (i > DEFAULT_READ_RETRY_COUNT)
				{
					break;
				}
				Thread.Sleep(DEFAULT_READ_RETRY_WAIT_TIME);
			}
		}

		protected bool MemWriteRetry(string writeData)
		{
			return MemWriteRetry(writeData, writeRetryCount, writeRetryWaitTime);
		}
		/// <summary>
		/// Clears the read side first, then writes until success. A retryCount of 0 retries with no
		/// limit until success or ForceExit. With the default 5, i passes 5 on the sixth failure,
		/// giving 6 attempts and 5 sleeps of 200 ms. A retryWaitTime of 0 retries without sleeping.
		/// </summary>
		protected bool MemWriteRetry(string writeData, int retryCount, int retryWaitTime)
		{
			MemClear();

			bool result = false;
			int i = 0;
			while (true)
			{
				if (MemWrite(writeData))
				{
					result = true;
					break;
				}
				if (ForceExit)
				{
					break;
				}
				if (retryCount != 0)
				{
					i++;
					if (i > retryCount)
					{
						break;
					}
				}
				if (retryWaitTime != 0)
				{
					Thread.Sleep(retryWaitTime);
				}
			}

			return result;
		}

		/// <summary>
		/// Succeeds only when the native result equals PELRANIX_COMNMEM_RESULT_SUCCESS; every other
		/// code gives false.
		/// </summary>
		protected bool MemWrite(string writeData)
		{
			if (comnMem.Write(writeData, OverWrite, ExclusiveTimeWrite) != WelbeVio.PELRANIX_COMNMEM_RESULT_SUCCESS)
			{
				return false;
			}

			return true;
		}

		protected int MemReadRetry(ref StringBuilder readData)
		{
			return MemReadRetry(ref readData, readRetryCount, readRetryWaitTime);
		}
		/// <summary>
		/// Returns the length of the first read that yields more than zero; a zero or negative
		/// result counts as a failed try. Gives -1 on ForceExit or once the count is passed, which
		/// with defaults is after 11 reads and 10 sleeps of 100 ms. A retryCount of 0 means no
		/// limit.
		/// </summary>
		protected int MemReadRetry(ref StringBuilder readData, int retryCount, int retryWaitTime)
		{
			int len = -1;
			int i = 0;
			while (true)
			{
				len = MemRead(ref readData);
				if (len > 0)
				{
					break;
				}

				if (ForceExit)
				{
					len = -1;
					break;
				}

				if (retryCount != 0)
				{
					i++;
					if (i > retryCount)
					{
						len = -1;
						break;
					}
				}

				if (retryWaitTime != 0)
				{
					Thread.Sleep(retryWaitTime);
				}
			}
			return len;
		}
		/// <summary>
		/// The builder's Capacity is the size limit passed to the native read, so callers size the
		/// builder with GetMemSizeRead first.
		/// </summary>
		protected int MemRead(ref StringBuilder readData)
		{
			return comnMem.Read(readData, readData.Capacity, ExclusiveTimeRead);
		}
		protected int MemReadInfinite(ref StringBuilder readData)
		{
			return MemReadInfinite(ref readData, readRetryWaitTime);
		}
		/// <summary>
		/// Polls with no count limit and returns the first positive length. Returns -1 when
		/// ForceExit or PollingSuspend is seen after a failed read. A retryWaitTime of 0 makes
		/// Thread.Sleep only yield the time slice.
		/// </summary>
		protected int MemReadInfinite(ref StringBuilder readData, int retryWaitTime)
		{
			int len = -1;

			while (true)
			{
				len = MemRead(ref readData);
				if (len > 0)
				{
					return len;
				}

				if (ForceExit || PollingSuspend)
				{
					return -1;
				}

				Thread.Sleep(retryWaitTime);
			}
		}
	}

	public abstract class PelranixComnMemThreadBase:PelranixComnMemBase
	{
		public delegate void PelranixComnMemBoolCallback(bool boolean);
		public delegate void PelranixComnMemStringCallback(String str);

		/// <summary>
		/// Carries the write text and callback into the ParameterizedThreadStart, which takes a
		/// single object.
		/// </summary>
		private class WriteStringCallbackStruct
		{
			private string writeData;
			private PelranixComnMemStringCallback callback;
			public WriteStringCallbackStruct(string writeData, PelranixComnMemStringCallback callback)
			{
				this.writeData = writeData;
				this.callback = callback;
			}
			public string WriteData
			{
				get { return writeData; }
				set { writeData = value; }
			}
			public PelranixComnMemStringCallback Callback
			{
				get { return callback; }
				set { callback = value; }
			}
		}
		private class WriteBoolCallbackStruct
		{
			private string writeData;
			private PelranixComnMemBoolCallback callback;
			public WriteBoolCallbackStruct(string writeData, PelranixComnMemBoolCallback callback)
			{
				this.writeData = writeData;
				this.callback = callback;
			}
			public string WriteData
			{
				get { return writeData; }
				set { writeData = value; }
			}
			public PelranixComnMemBoolCallback Callback
			{
				get { return callback; }
				set { callback = value; }
			}
		}

		public PelranixComnMemThreadBase()
		{
		}

		public PelranixComnMemThreadBase(int readRetryWaitTime, int readRetryCount, int writeRetryWaitTime, int writeRetryCount)
			:base(readRetryWaitTime, readRetryCount, writeRetryWaitTime, writeRetryCount)
		{
		}

		public int GetMemSizeRead()
		{
			return comnMem.GetMemSizeRead();
		}

		public int GetMemSizeWrite()
		{
			return comnMem.GetMemSizeWrite();
		}

		/// <summary>
		/// Returns null if the write fails after its retries or if no positive-length read follows;
		/// the read uses its own retry limit.
		/// </summary>
		public String SyncMemWriteAndRead(string writeData)
		{
			if (false == SyncMemWrite(writeData))
			{
				return null;
			}
			return SyncMemRead();
		}

		public bool SyncMemWrite(string writeData)
		{
			return MemWriteRetry(writeData);
		}

		public string SyncMemRead()
		{
			StringBuilder readData = new StringBuilder(GetMemSizeRead());
			int readSize = MemReadRetry(ref readData);
			if (readSize <= 0)
			{
				return null;
			}
			return readData.ToString();
		}

		public string SyncMemReadInfinite()
		{
			StringBuilder readData = new StringBuilder(GetMemSizeRead());
			int readSize = MemReadInfinite(ref readData);
			if (readSize <= 0)
			{
				return null;
			}
			return readData.ToString();
		}

		/// <summary>
		/// Starts a new thread and returns at once. The callback runs on that worker thread and is
		/// skipped when the exchange returns null, so a failure never reaches the caller.
		/// </summary>
		public void AsyncMemWriteAndRead(string writeData, PelranixComnMemStringCallback responseCallback = null)
		{
			WriteStringCallbackStruct callbackStruct = new WriteStringCallbackStruct(writeData, responseCallback);
			Thread myWriteThread = new Thread(new ParameterizedThreadStart(MemWriteAndReadThread));
			myWriteThread.Start(callbackStruct);
		}
		private void MemWriteAndReadThread(Object obj)
		{
			WriteStringCallbackStruct callbackStruct = (WriteStringCallbackStruct)obj;

			String responseStr = SyncMemWriteAndRead(callbackStruct.WriteData);
			if (null == responseStr)
			{
				return;
			}
			if (null != callbackStruct.Callback)
			{
				callbackStruct.Callback(responseStr);
			}
		}

		public void AsyncMemWrite(string writeData, PelranixComnMemBoolCallback resultCallback)
		{
			WriteBoolCallbackStruct callbackStruct = new WriteBoolCallbackStruct(writeData, resultCallback);
			Thread myWriteThread = new Thread(new ParameterizedThreadStart(MemWriteThread));
			myWriteThread.Start(callbackStruct);
		}
		/// <summary>
		/// Unlike the string variants, the callback always runs, with false on failure.
		/// </summary>
		private void MemWriteThread(Object obj)
		{
			WriteBoolCallbackStruct callbackStruct = (WriteBoolCallbackStruct)obj;

			bool result = SyncMemWrite(callbackStruct.WriteData);
			if (null != callbackStruct.Callback)
			{
				callbackStruct.Callback(result);
			}
		}

		public void AsyncMemRead(PelranixComnMemStringCallback readCallback)
		{
			Thread myReadThread = new Thread(new ParameterizedThreadStart(MemReadThread));
			myReadThread.Start(readCallback);
		}
		private void MemReadThread(Object obj)
		{
			PelranixComnMemStringCallback readCallback = (PelranixComnMemStringCallback)obj;

			String str = SyncMemRead();
			if (null == str)
			{
				return;
			}
			if (null != readCallback)
			{
				readCallback(str);
			}
		}

		/// <summary>
		/// The worker keeps polling until data arrives or ThreadExit or SuspendReadInfinite raises
		/// a flag; in the latter case the callback is not called.
		/// </summary>
		public void AsyncMemReadInfinite(PelranixComnMemStringCallback readCallback)
		{
			Thread myReadThread = new Thread(new ParameterizedThreadStart(MemReadThreadInfinite));
			myReadThread.Start(readCallback);
		}
		private void MemReadThreadInfinite(Object obj)
		{
			PelranixComnMemStringCallback readCallback = (PelranixComnMemStringCallback)obj;

			String str = SyncMemReadInfinite();
			if (null == str)
			{
				return;
			}
			if (null != readCallback)
			{
				readCallback(str);
			}
		}

		/// <summary>
		/// Raises ForceExit for longer than the larger retry sleep, so a loop that is sleeping
		/// wakes and sees it, then lowers it. With defaults this is max(100, 200) + 100 = 300 ms. A
		/// loop that first checks after the flag is lowered keeps running.
		/// </summary>
		public void ThreadExit()
		{
			ForceExit = true;
			Thread.Sleep((ReadRetryWaitTime > WriteRetryWaitTime ? ReadRetryWaitTime : WriteRetryWaitTime) + 100);
			ForceExit = false;
		}
		/// <summary>
		/// Holds PollingSuspend for ReadRetryWaitTime + 100 ms (200 ms by default), so the endless
		/// read wakes from its sleep and returns -1; the caller blocks for that time.
		/// </summary>
		public void SuspendReadInfinite()
		{
			PollingSuspend = true;
			Thread.Sleep(ReadRetryWaitTime + 100);
			PollingSuspend = false;
		}
	}
}
