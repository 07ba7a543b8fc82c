using System;
using UnityEngine;
using System.Collections;
using System.Threading;
using System.Collections.Generic;

namespace com.next.utils 
{
	
/// <summary>
/// FileStreamHelper to read (multiple) files async from a Unity Thread, since 
/// Web.LoadFromCacheOrDownload and WWW are broken and would result in deadlocks...
/// USAGE:
/// - create a FileStreamHelper MonoBehaviour in your scene
/// - create multiple (&separate!) FileStreamOperation objects per your needs
/// - enqueue those operations via ReadFileAsync
/// - the read-process is handled by WWW inside the Unity main thread
/// - once the WWW operation is done for an operation, the byte[] data buffer will be stored in the operation instance
/// - you can use a signal upon your operation that raises once the reading process has finished for your
/// operation according the read byte[] data...
/// </summary>
public class FileStreamHelper : MonoSingleton<FileStreamHelper>
{
	/// <summary>
	/// Operations waiting to be processed...
	/// </summary>
	private Queue<FileStreamOperation> Operations = new Queue<FileStreamOperation>();
	
	/// <summary>
	/// Indicates wether we have operations waiting...
	/// </summary>
	private bool HasOperations = false;
	
	/// <summary>
	/// Current operation to be processed (or null)...
	/// </summary>
	private FileStreamOperation CurrentOperation = null;
		
	public void Check()
	{
		TBLog.LogInfo("Check for FileStreamHelper.Instance: " + FileStreamHelper.Instance);
	}

	/// <summary>
	/// Captured in OnEnable, which Unity runs on the main thread. ReadFileAsync compares each
	/// caller's thread against it.
	/// </summary>
	private Thread MainThread;
	
	void OnEnable()
	{
		MainThread = Thread.CurrentThread;
	}
	
	/// <summary>
	/// Reads a certain file asynchronously... Think thread-safe!
	/// </summary>
	/// <param name='operation'>
	/// the operation, that has got the path field set...
	/// </param>
	public void ReadFileAsync(FileStreamOperation operation)
	{
		// if we call this from the main thread, we would be in deadlock at Set() because we would wait for the next Update call on the main thread - which can never happen right now
		if (Thread.CurrentThread == this.MainThread)
		{
			TBLog.LogError("ReadFileAsync should not be called from Unity main thread - would deadlock");
			// The signal is still set so that a waiting caller is released. Bytes is not assigned
			// on this path.
			operation.Signal.Set();
			return;
		}
		
		lock(Operations)
		{
			TBLog.LogInfo("FileStreamHelper Queue loading: " + operation.Url + " ...");
			
			// This flag is set and cleared only under this lock. LateUpdate reads it without the
			// lock as a cheap pre-check and then checks Count again inside the lock.
			HasOperations = true;
			Operations.Enqueue(operation);
		}
	}
	
	/// <summary>
	/// LateUpdate is called once per frame, after every Update call...
	/// </summary>
	void LateUpdate()
	{
		ExecuteNextOperationIfReady();	
	}
	
	/// <summary>
	/// Executes the next operation blocking if we are still/curring reading a file...
	/// </summary>
	void ExecuteNextOperationIfReady()
	{
		// block further filereads when we have an unfinished operation...
		if (CurrentOperation == null && HasOperations)
		{
			// Only one read runs at a time. A new operation is dequeued only after Co_ReadFile
			// puts CurrentOperation back to null, and at most one read starts per frame.
			lock(Operations)
			{
				// double-check to avoid concurrent access of the same instance (lock could throw us an instance that was already read...)
				if (Operations.Count > 0)
				{
					CurrentOperation = Operations.Dequeue();
					
					TBLog.LogInfo("FileStreamHelper Dequeued loading: " + CurrentOperation.Url + " ...");
					
					StartCoroutine(Co_ReadFile(CurrentOperation));
				}	
				
				// Cleared only once the queue is empty, so the remaining items are picked up on
				// later frames.
				if (Operations.Count == 0)
				{
					HasOperations = false;
				}
			}
		}
	}
	
	/// <summary>
	/// Coroutine take care of the filesystem file read operation so we can resume on the next Unity Update call...
	/// </summary>
	/// <param name='operation'>
	/// the operation instance that has a signal object waiting for the file bytes to have been read...
	/// </param>
	private IEnumerator Co_ReadFile(FileStreamOperation operation)
	{
		string url = TBUtils.prepareFilePath(operation.Url);
		
		TBLog.LogInfo("WWW Start loading: " + url + " ...");
				// create the www object...
        WWW www = new WWW(url);

        //...and wait for completion later...
        yield return www;
	
        if(String.IsNullOrEmpty(www.error))
		{  // we were successfull!
            // On failure Bytes is left untouched, so waiters have to check it themselves after the
            // signal.
            operation.Bytes = www.bytes;
			TBLog.LogInfo("WWW Finished loading: " + url + "!"); 
        }
        else
        {
			// if www isnt successful - www.error has got the error message...
            TBLog.LogWarning("WWW Failed loading: " + www.url + " due to error: " + www.error);
        }
		
		// signal that the file is read and our thread is resumable...
        operation.Signal.Set();
		
		// delete www data stream we dont need no more...
		www.Dispose();
		
		// set the current operation to null again since the read operation it represented has successfully been read...
		CurrentOperation = null;
	}
	
}
}
