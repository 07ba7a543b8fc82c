/*
 * Extracts zip archives on a background thread, one task at a time, and keeps later tasks in a
 * first-in, first-out queue. UnzipFileInBackground drops null and duplicate tasks, then either
 * starts a worker thread when none exists or queues the task. The worker extracts the archive and
 * sends a finish or error message through NMDispatcher, along with startNextTask. That callback
 * takes the head of the queue, clears the running state and passes the task back into
 * UnzipFileInBackground. lockObj guards taskQueue, curTask and unzipThread, which both the calling
 * thread and the worker use.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using com.next.errors;
using com.next.fileoperations;
using com.next.threading;
using com.next.utils;
using com.seldelix.reader.presentation.localization;
using ICSharpCode.SharpZipLib.Core;
using ICSharpCode.SharpZipLib.Zip;
using UnityEngine;

namespace com.next.fileoperations.zip
{
	public class NMUnzipManager
	{		
		private NMUnzipTask curTask;
		private NMDispatcher _dispatcher;
		
		/// <summary>
		/// Stays non-null from the start of a task until resetState, even after the worker has
		/// returned. runOrEnqueue treats null as free.
		/// </summary>
		private Thread unzipThread;
		
		private List<NMUnzipTask> taskQueue;
		private object lockObj;
				
		public NMUnzipManager()
		{
			this._dispatcher = MonoSingleton<NMDispatcher>.Instance;
			this.taskQueue = new List<NMUnzipTask>();
			this.lockObj = new object();
		}
				
		public void UnzipFileInBackground(NMUnzipTask unzipTask)
		{
			if (null != unzipTask)
			{
				if (!taskIsDuplicate(unzipTask))
				{
					runOrEnqueue(unzipTask);
				}
				else
				{
					TBLog.LogWarning("Unzip-Task exists: " + unzipTask.FileName);
				}
			}
		}
		
		private bool taskIsDuplicate(NMUnzipTask task)
		{
			lock (lockObj)
			{
				// Uses NMUnzipTask.Equals, so any task with the same zip path and output folder is
				// a duplicate, whatever its password or callbacks.
				return (taskQueue.Contains(task)
				|| ((curTask != null) && curTask.Equals(task)));
			}
		}
		
		private void runOrEnqueue(NMUnzipTask unzipTask)
		{
			if (this.unzipThreadFree)
			{
				this.startThreadForTask(unzipTask);
			}
			else
			{
				this.addRequestToQueue(unzipTask);
			}
		}

		private bool unzipThreadFree
		{
			get
			{
				lock (lockObj)
				{
					return (unzipThread == null);
				}
			}
		}
							
		private void startThreadForTask(NMUnzipTask task)
		{
			lock (lockObj)
			{
				curTask = task;
				
				// curTask and unzipThread are set under the lock before Start, so duplicate checks
				// see the task as running from here on.
				unzipThread = new Thread(new ParameterizedThreadStart(unzipFile));
				unzipThread.Start(task);
			}
		}
		
		private void unzipFile(object task)
		{
			NMUnzipTask unzipTask = null;
			
			string methodname = "UnzipFile()";
			try
			{
				if (null != task && task is NMUnzipTask)
				{
					unzipTask = (NMUnzipTask)task;
					unzipFileFromNMUnzipTask(unzipTask);
					
					dispatchFinishedAndRunNextTask(unzipTask);
				}
				else
				{
					dispatchErrorMessageAndRunNextTask(unzipTask, ERR_TYPE.OBJECT_IS_NULL_OR_WRONG_TYPE, "UnzipTask was null or wrong Type!", methodname);
				}
			}
			catch (Exception e)
			{
				Debug.LogException(e);
								
				// Any failure is logged and turned into an error message, including the NMError
				// thrown for a missing zip file.
				dispatchErrorMessageAndRunNextTask(unzipTask, ERR_TYPE.EXCEPTION_MESSAGE, e.Message, methodname);
			}
		}
		
		private void unzipFileFromNMUnzipTask(NMUnzipTask unzipTask)
		{
			if (File.Exists(unzipTask.ZipFilePath))
			{
				// File.Exists is false for directories, so this removes only a plain file at the
				// output path. An existing folder is kept, and its files are overwritten entry by
				// entry.
				deleteOldUnzippedFolder(unzipTask.OutFolder);
				
				using (FileStream zipDataFileStream = new FileStream(unzipTask.ZipFilePath, FileMode.Open, FileAccess.Read))
				{
					using (ZipInputStream zipInputStream = new ZipInputStream(zipDataFileStream))
					{
						// The password is set only when it is non-empty, so a null or empty value
						// leaves the stream with no password.
						if (null != unzipTask.Password && !unzipTask.Password.Equals(string.Empty)){
							zipInputStream.Password = unzipTask.Password;
						}
						ZipEntry theEntry;
						while ((theEntry = zipInputStream.GetNextEntry()) != null)
						{
							theEntry.IsUnicodeText = true;
							
							string fileName = theEntry.Name;
							if (fileName.Contains("Grauer"))
							{
								TBLog.LogInfo("zip entry filename: " + fileName);
							}

							// Entries with a colon in their name are skipped without a log
							// message, before the folder check.
							if(fileName.Contains(":")) {
								continue;	
							} else if (!isInsideFolder(unzipTask.OutFolder, Path.Combine(unzipTask.OutFolder, fileName))) {
								TBLog.LogWarning("zip entry outside of output folder skipped: " + fileName);
								continue;
							} else if (theEntry.IsDirectory) {									
								// create directory
								Directory.CreateDirectory(Path.Combine(unzipTask.OutFolder, fileName));
							}
							else
							{
								// A new 4 KB buffer is used for each file. StreamUtils.Copy reads
								// the current entry's data from the zip stream until that entry
								// ends.
								byte[] buffer = new byte[4096];
								// create file
								string filePath = Path.Combine(unzipTask.OutFolder, fileName);
								string directoryName = Path.GetDirectoryName(filePath);								
								// Parent folders are created for each file, so archives without
								// directory entries still extract.
								if (directoryName.Length > 0)
								{
									Directory.CreateDirectory(directoryName);
								}
								using (FileStream streamWriter = File.Create(filePath))
								{
									StreamUtils.Copy(zipInputStream, streamWriter, buffer);								
								}
							}
						}
					}
				}
			}
			else
			{
				throw new NMError(ERR_TYPE.ZIP_FILE_NOT_FOUND, TBUserMessages.ZIP_FILE_NOT_FOUND);
			}
		}
		
		private static bool isInsideFolder(string folder, string path)
		{
			string baseFolder = string.IsNullOrEmpty(folder) ? "." : folder;
			// The trailing separator stops a sibling such as "/data/outside" from matching the
			// folder "/data/out".
			string fullFolder = Path.GetFullPath(baseFolder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
			string fullPath = Path.GetFullPath(string.IsNullOrEmpty(path) ? baseFolder : path);
			// Ordinal prefix test: "/data/out/sub/a.txt" passes, while "/data/x" (from "../x")
			// fails. The second test accepts the folder itself.
			return fullPath.StartsWith(fullFolder, StringComparison.Ordinal)
				|| (fullPath + Path.DirectorySeparatorChar).Equals(fullFolder, StringComparison.Ordinal);
		}
		
		private void deleteOldUnzippedFolder(string unzippedFolderFilePath)
		{
			if (null != unzippedFolderFilePath && File.Exists(unzippedFolderFilePath))
			{
				File.Delete(unzippedFolderFilePath);
			}
		}
				
		private void addRequestToQueue(NMUnzipTask task)
		{
			lock (lockObj)
			{
				if ((null != task) && !taskEnquedOrStarted(task))
				{
					this.taskQueue.Add(task);
					
				}
			}
		}
		
		private bool taskEnquedOrStarted(NMUnzipTask task)
		{
			return (this.taskQueue.Contains(task) || this.curTask.Equals(task));
		}
				
		private void dispatchFinishedAndRunNextTask(NMUnzipTask task)
		{
			if (null != task && null != task.OnFinishDelegateMethod)
			{
				// startNextTask is used only in the two dispatch methods, so the queue advances
				// only through a dispatched message.
				NMMessage message = new NMMessage(NMMessage.ConvertAction<NMTask>(task.OnFinishDelegateMethod), task, this.startNextTask, null, task.ToString());
				_dispatcher.Dispatch(message);
			}
			else
			{
				// Without a finish delegate no message is sent, so startNextTask is not handed on
				// from here.
				TBLog.LogWarning("NMUnzipManager: Dispatching taskFinished failed!");
			}
		}
		
		private void dispatchErrorMessageAndRunNextTask(NMUnzipTask task, ERR_TYPE errorType, string errorMessage, string methodName)
		{			
			dispatchErrorAndRunNextTask(task, new NMUnzipError(task.Entity, errorType, errorMessage, "NMUnzipManager: " + methodName));
		}
		
		private void dispatchErrorAndRunNextTask(NMUnzipTask task, NMUnzipError unzipError)
		{
			if (null != task && null != task.OnErrorDelegateMethod && null != unzipError)
			{
				NMMessage message = new NMMessage(NMMessage.ConvertAction<NMError>(task.OnErrorDelegateMethod), unzipError, this.startNextTask, null, task.ToString());
				_dispatcher.Dispatch(message);
			}
			else if (null != unzipError)
			{
				TBLog.LogError("NMUnzipManager: Unzipping failed: " + unzipError.ToString());
			}
			else
			{
				TBLog.LogWarning("NMUnzipManager: Dispatching error failed!");
			}
		}
		
		private void startNextTask(object obj)
		{
			NMUnzipTask unzipTask = this.getNextUnzipTask();
			// The next task is taken before the state is cleared. After resetState the thread slot
			// is free, so UnzipFileInBackground starts that task at once. A null from an empty
			// queue is ignored, and the manager goes idle.
			this.resetState();
			
			this.UnzipFileInBackground(unzipTask);
		}

		private NMUnzipTask getNextUnzipTask()
		{
			NMUnzipTask unzipTask = null;
			lock (lockObj)
			{
				if (taskQueue.Count > 0)
				{
					unzipTask = taskQueue[0];
					taskQueue.Remove(unzipTask);
				}
			}
			return unzipTask;
		}
		
		private void resetState()
		{
			lock (lockObj)
			{
				unzipThread = null;
				curTask = null;
			}
		}
	}
}
