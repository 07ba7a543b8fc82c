/*
 * Builds and runs one scene's animations and their sounds from a scene animation config, as a
 * Unity component that drives everything through coroutines. SetupSceneAnimations splits the
 * config's animations into absolute and relative task lists, starts a sound preload for each task
 * and wires touch handlers onto the triggering sprites. RunSceneOnStartAnimationsWhenReady waits
 * until the preload map is empty, then starts every ON_START task. Each running task is registered
 * by its task ID in the running map for its type, which keeps a second copy of that ID from
 * starting. Sounds are shared by sound ID through one AudioSource each, and a lock list keeps a
 * sound from being started twice. StopAllRunningAnimations tears all of this down and must run
 * before a new setup, because setup adds to the task lists without clearing them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using com.next.errors;
using com.next.utils;
using com.seldelix.epub.model.wrapper;
using com.seldelix.reader.presentation.layout;
using com.seldelix.reader.presentation.localization;
using com.seldelix.epub.model;
using com.seldelix.reader.presentation.animation;
using com.seldelix.reader.api;
using com.seldelix.epub.model.inner;

namespace com.seldelix.reader.presentation.animation
{
	/// <summary>
	/// AbsoluteRelativeAnimationCore: Sets up and runs the animations of a scene.
	/// </summary>
	public class AbsoluteRelativeAnimationCore : MonoBehaviour 
	{
		// Constants
		private static string TAG = "TBAnimationCore";
		
		// Members
		private TBSceneAnimationConfig config;
		/// <summary>
		/// Set by StopAllSounds and cleared by StartAllSounds; while true, userStoppedSoundsForTask
		/// blocks loading and playing sounds for ON_START tasks.
		/// </summary>
		private bool backgroundSoundsDisabled;
		
		// Animation Tasks
		public Dictionary<string, TBAnimationTask> preload = new Dictionary<string, TBAnimationTask>();
		/// <summary>
		/// Tasks built at setup. A sprite task's ID is its animation object's ID, a non-background
		/// sound task's ID is its AnimationID, and a background sound task's ID is the sound item's
		/// ID.
		/// </summary>
		private List<TBAnimationTask> _absoluteAnimationTasks = new List<TBAnimationTask>();
		private List<TBAnimationTask> _relativeAnimationTasks = new List<TBAnimationTask>();
		
		// Running Animation Tasks
		private Dictionary<string, TBAnimationTask> _runningAbsoluteAnimationTasks = new Dictionary<string, TBAnimationTask>();
		/// <summary>
		/// Keyed by task ID, so at most one task of a given ID runs per animation type; tasks enter
		/// in markTaskAsStarted and leave in markTaskAsStopped or stopAllRunningAnimations.
		/// </summary>
		private Dictionary<string, TBAnimationTask> _runningRelativeAnimationTasks = new Dictionary<string, TBAnimationTask>();
		
		// Touchable Sprites
		private List<TBSprite> _touchableSprites = new List<TBSprite>();
		
		// Sounds
		private Dictionary<string, AudioSource> _loadedSounds = new Dictionary<string, AudioSource>();
		/// <summary>
		/// Sound IDs currently claimed for playback; an ID stays here until markTaskAsStopped,
		/// pauseTasksSounds or unlockAllSounds releases it.
		/// </summary>
		private List<string> _lockedSounds = new List<string>();
		
		// Public Methods
		public AbsoluteRelativeAnimationCore()
		{
		}
		
		/// <summary>
		/// Returns null on success, or an NMError when the config is invalid or has no animations;
		/// in either error case the task lists and touch handlers are left unchanged.
		/// </summary>
		public NMError SetupSceneAnimations(TBSceneAnimationConfig config)
		{
			// Stopping coroutines and clearing preload first drops pending loads from a previous
			// scene, so their entries cannot keep Co_WaitForAnimationSetup waiting.
			StopAllCoroutines();
			preload.Clear();
			
			NMError error = null;
			
			if(TBAnimationCore.ConfigIsValid(config)) // Setup animation tasks
			{
				if(TBAnimationCore.ConfigHasAnimations(config))
				{
					this.config = config;
					
					// Order matters: tasks must exist before handlers are wired, and the custom
					// handlers come last because they replace the click delegate rather than
					// adding to it.
					prepareAnimationTasks();		
					setupOnTouchAnimations(_absoluteAnimationTasks);
					setupOnTouchAnimations(_relativeAnimationTasks);
					overrideOrAddCustomOnTouchAnimations();
					// Only sprites whose touch area was added through MakeTouchable are passed on
					// for hints.
					MonoSingleton<TBHintManager>.Instance.AddHintsToSprites(_touchableSprites);
				}
				else
				{
					TBLog.LogWarning("AbsoluteRelativeAnimationCore: Animation config does not have any animations");
					error = new NMError(ERR_TYPE.ONJECT_IS_EMPTY, TBUserMessages.NO_ANIMATIONS_FOUND, TAG);
				}
			}
			else
			{
				// Each part of the message is guarded against a null config or sprite map, so
				// building the log line cannot throw on the input that made the config invalid.
				TBLog.LogError("AbsoluteRelativeAnimationCore: Error in animation setup for scene " + (config != null ? (object)config.AnimationScene : null) + " config.SceneSprites=null: "+ (config == null || config.SceneSprites == null) + " config.SceneSprites.Count: "+ (config != null && config.SceneSprites != null ? config.SceneSprites.Count : 0));
				error = new NMError(ERR_TYPE.OBJECT_IS_NULL, TBUserMessages.METHOD_INPUT_WAS_NULL, TAG);
			}
			
			return error;
		}
		
		/// <summary>
		/// Running tasks are marked STOPPED before the lists are cleared, so their coroutines end
		/// on their next frame; sounds are unlocked and then their AudioSources and clips
		/// destroyed.
		/// </summary>
		public void StopAllRunningAnimations()
		{
			stopAllRunningAnimations(_runningAbsoluteAnimationTasks);
			stopAllRunningAnimations(_runningRelativeAnimationTasks);	
			clearAnimationTasks();
			
			unlockAllSounds();
			unloadAllSounds();
			
			_touchableSprites.Clear();
		}
		
		public void RunSceneOnStartAnimationsWhenReady()
		{
			// Does not start anything immediately; the coroutine polls once per frame until every
			// preloading sound has finished or failed.
			StartCoroutine(Co_WaitForAnimationSetup());
		}	
		
		private IEnumerator Co_WaitForAnimationSetup()
		{
			TBLog.LogInfo("Waiting for Preloads: "+preload.Count);
			// Co_LoadSound removes each entry after its download, whether it succeeded or not, so
			// this loop ends once all started preloads have completed.
			while (preload.Count > 0)
			{
				yield return null;
			}
			TBLog.LogInfo("Finished  Preloads");
			yield return null;
			RunSceneOnStartAnimations();
		}

		private void RunSceneOnStartAnimations()
		{
			TBLog.LogInfo("RunSceneOnStartAnimations");
			runOnStartAnimations(_absoluteAnimationTasks);
			runOnStartAnimations(_relativeAnimationTasks);
		}
		
		public void StartAllSounds()
		{
			backgroundSoundsDisabled = false;
			startTasksSounds(_absoluteAnimationTasks);
			startTasksSounds(_relativeAnimationTasks);
		}
		
		public void StopAllSounds()
		{
			backgroundSoundsDisabled = true;
			pauseTasksSounds(_absoluteAnimationTasks);
			pauseTasksSounds(_relativeAnimationTasks);
		}
		
		// Private Methods - Animation Tasks
		private void prepareAnimationTasks()
		{
			// Create animation tasks
			foreach(KeyValuePair<string, TBAnimation> pair in config.SceneAnimations)
			{
				// Animations whose type is neither ABSOLUTE nor RELATIVE produce no tasks.
				TBAnimation animation = pair.Value;
				
				if(animation.AnimationType == TBAnimationType.ABSOLUTE)
				{
					createAnimationTasksFromAnimation(animation, _absoluteAnimationTasks);
				}
				else if(animation.AnimationType == TBAnimationType.RELATIVE)
				{
					createAnimationTasksFromAnimation(animation, _relativeAnimationTasks);
				}
			}
		}
		
		private void createAnimationTasksFromAnimation(TBAnimation animation, List<TBAnimationTask> listToStoreAnimationTasks)
		{
			// A sound-only animation yields one task; a sprite animation yields one task per
			// animation object, each keyed by that object's ID.
			if(animation.IsSoundAnimation) // Animation is sound-only?
			{
				TBAnimationTask soundAnimationTask = null;
				
				if(animation.IsBackgroundSound)
				{
					// A background sound without a sound item produces no task.
					if(animation.AnimationSound != null) // Is background sound?
					{
						soundAnimationTask = createAnimationTask(animation.AnimationSound.ItemID, animation);

					}
				}
				else
				{
					string spriteId = animation.OnObjectID;		// ID of the sprite which the sound depends on
					// The task ID here is the AnimationID, while the sprite lookup uses the object
					// the sound is attached to.
					soundAnimationTask = createAnimationTask(animation.AnimationID, animation, null, spriteId);
				}
				
				// Create sound animation task
				if(soundAnimationTask != null)
				{
					// The preload starts right away, so its preload entry is registered before
					// this method returns.
					StartCoroutine(Co_PreLoadSound(soundAnimationTask));
					listToStoreAnimationTasks.Add(soundAnimationTask);
				}
			}
			else // Animation is sprite animation
			{
				// Create animation tasks for all objects
				foreach(KeyValuePair<string, TBAnimationObject> animObjectPair in animation.AnimationObjects)
				{
					TBAnimationObject animationObject = animObjectPair.Value;
					// A null task means the object's sprite is not in the scene; that object is
					// skipped without a log entry.
					TBAnimationTask animationTask = createAnimationTask(animationObject.ObjectId, animation, animationObject);
					
					if(animationTask != null)
					{
						StartCoroutine(Co_PreLoadSound(animationTask));
						listToStoreAnimationTasks.Add(animationTask);
					}
				}
			}
		}
		
		/// <summary>
		/// Background sound tasks get no sprite. For other tasks the sprite is looked up by
		/// spriteId when given, else by the task ID; if no sprite is found, the result is null.
		/// </summary>
		private TBAnimationTask createAnimationTask(string taskId, TBAnimation animation, TBAnimationObject animatedObject = null, string spriteId = null)
		{
			TBAnimationTask animationTask = null;
			
			if(animation.IsBackgroundSound)
			{
				animationTask = createAbsoluteOrRelativeAnimationTask(taskId, animation, null, null, config.OptimizedForReaderVersion);
			}
			else
			{
				TBSprite animatedSprite = spriteId == null ?  getSpriteParentWithId(taskId): getSpriteParentWithId(spriteId);
				
				if(animatedSprite != null)
				{

					animationTask = createAbsoluteOrRelativeAnimationTask(taskId, animation, animatedObject, animatedSprite, config.OptimizedForReaderVersion);
				}
			}
			
			return animationTask;
		}
		
		/// <summary>
		/// Returns null when the ID is null or the animation type is neither ABSOLUTE nor RELATIVE.
		/// </summary>
		private TBAnimationTask createAbsoluteOrRelativeAnimationTask(string animationTaskID, TBAnimation animation, TBAnimationObject animatedObject, TBSprite animatedSprite, float readerVersion)
		{
			TBAnimationTask animationTask = null;
			
			if(animationTaskID != null)
			{
				if(animation.AnimationType == TBAnimationType.ABSOLUTE) 
				{
					animationTask = new TBAbsoluteAnimationTask(animation, animatedObject, animatedSprite, animation.TimePerFrame, config.SceneLayout, config.OptimizedForReaderVersion);
				}
				else if(animation.AnimationType == TBAnimationType.RELATIVE)
				{
					animationTask = new TBRelativeAnimationTask(animation, animatedObject, animatedSprite, animation.TimePerFrame, config.SceneLayout, config.OptimizedForReaderVersion);
				}

				if(animationTask != null)
				{
					animationTask.AnimationTaskID = animationTaskID;
				}
			}
			
			return animationTask;
		}

		/// <summary>
		/// Only TOUCH tasks are wired; the triggering sprite is the one named by the animation's
		/// OnObjectID, and a missing sprite only logs a warning.
		/// </summary>
		private void setupOnTouchAnimations(List<TBAnimationTask> animationTasks)
		{
			foreach(TBAnimationTask task in animationTasks)
			{
				if(task.EventType == TBEventType.TOUCH)
				{
					TBAnimation animation = task.TaskAnimation;
					TBSprite triggeringSprite = null;
					config.SceneSprites.TryGetValue(animation.OnObjectID, out triggeringSprite);
					
					setOnTouchActionForAnimationTask(task, triggeringSprite, animationTasks);
				}
			}
		}
		
		private void setOnTouchActionForAnimationTask(TBAnimationTask task, TBSprite triggeringSprite, List<TBAnimationTask> animationTasks)
		{
			var animation = task.TaskAnimation;
			if(animation != null)
			{
				if(triggeringSprite != null)
				{
					MakeTouchable(triggeringSprite);
					
					// The handler is added with += once per TOUCH task, so a sprite animation with
					// three objects attaches three handlers. Each one starts all three tasks, but
					// the extra starts are rejected by canRunAnimationTask because
					// markTaskAsStarted registers the first run before it yields.
					UIEventListener.Get(triggeringSprite.TouchArea).onClick += 
										delegate (GameObject go) 
					{
						// Hints pause for frames × time per frame × repeat count; for example 10
						// frames at 0.1 s repeated twice pause them for 2.0 s.
						MonoSingleton<TBHintManager>.Instance.PauseAnimatingHintsForSomeTime(getAnimationTime(task));
						if(animation.IsSoundAnimation) // Play Sound
						{
							// Sound tasks use the AnimationID as their task ID, which is why the
							// same value is passed for both arguments.
							TBAnimationTask soundTask = getAnimationTaskWithId(animation.AnimationID, animation.AnimationID, animationTasks);
							
							// Stopping first frees the running slot and the sound lock, so a tap
							// while the sound is still registered restarts it instead of being
							// ignored.
							markTaskAsStopped(soundTask);
							StartCoroutine(runAnimationTask(soundTask));	// Sound feedback delayed to allow movement animation to get underway.
						}
						else // Play Animation
						{
							TBAction changeAction = null;
							
							// When custom logic defines a change-page action for this sprite, the
							// page is displayed and the built-in animation is skipped; without
							// such an action the animation runs.
							if(config.UserDefinedAnimationActionLogic.ContainsKey(animation.OnObjectID)) // Check if the user has defined a custom action in LogicDefinition file
							{
								var logicObject = config.UserDefinedAnimationActionLogic[animation.OnObjectID];
								changeAction = logicObject.FirstChangePageAction;

								if(changeAction != null)
								{
									ReaderAPI.Instance.Navigation.DisplayPage(changeAction.ToChapter, false);
								}
							}
							
							if(changeAction == null)
							{
								foreach(KeyValuePair<string, TBAnimationObject> pair in animation.AnimationObjects)
								{
									TBAnimationObject animationObject = pair.Value;
									TBAnimationTask animationTask = getAnimationTaskWithId(animation.AnimationID, animationObject.ObjectId, animationTasks);
									
									if(animationTask !=  null) // Exists animation task for this animation object?
									{
										StartCoroutine(runAnimationTask(animationTask));
									}
									else
									{
										TBLog.LogWarning("AbsoluteRelativeAnimationCore: Didn't find animation Task for Object with id: "+animationObject.ObjectId);
									}
								}
							}
						}
					};
				}
				else
				{
					TBLog.LogWarning("Touch area was null: " + animation.OnObjectID);
				}
			}
		}

		private void overrideOrAddCustomOnTouchAnimations()
		{
			foreach(KeyValuePair<string, TBSprite> pair in config.SceneSprites)
			{
				string spriteId = pair.Key;
				
				if(config.UserDefinedAnimationActionLogic.ContainsKey(spriteId))
				{
					TBSprite customTouchArea = pair.Value;

					MakeTouchable(customTouchArea);
					// Assignment, not +=, replaces every handler attached earlier to this touch
					// area, including those from setupOnTouchAnimations.
					UIEventListener.Get(customTouchArea.TouchArea).onClick = 
						delegate (GameObject go) 
					{
						// The logic object is read when the click happens, not when the handler is
						// attached.
						TBLogicObject logicObject = config.UserDefinedAnimationActionLogic[spriteId];
						TBAction changeAction = logicObject.FirstChangePageAction;
						
						if(changeAction != null)
						{
							ReaderAPI.Instance.Navigation.DisplayPage(changeAction.ToChapter, true);
						}
						else
						{
							TBLog.LogWarning("No action defined for this button.");
						}
					};
				}
			}
		}
		
		/// <summary>
		/// The sprite is recorded only when AddTouchArea returns true; the list is cleared in
		/// StopAllRunningAnimations.
		/// </summary>
		private void MakeTouchable(TBSprite sprite) 
		{
			if(sprite.AddTouchArea()) 
			{
				_touchableSprites.Add(sprite);
			}
		}
		
		// Private Methods - Animations
		private void runOnStartAnimations(List<TBAnimationTask> animationTasks)
		{
			foreach(TBAnimationTask task in animationTasks)
			{
				if(task.EventType == TBEventType.ON_START)
				{
					StartCoroutine(runAnimationTask(task));
				}
			}
		}
		
		/// <summary>
		/// Total play time across all repeats, used only to pause hints for that long.
		/// </summary>
		private float getAnimationTime(TBAnimationTask task)
		{
			return (task.AnimationFrames.Count * task.AnimationTimePerFrame * task.AnimationRepeatCount);
		}
		
		private void stopAllRunningAnimations(Dictionary<string, TBAnimationTask> runningAnimationTasks)
		{
			// Only the status is changed here; each task's coroutine sees the status on its next
			// frame and ends itself.
			foreach(KeyValuePair<string, TBAnimationTask> pair in runningAnimationTasks)
			{
				TBAnimationTask animTask = pair.Value;
				if(animTask.Status == ANIMATION_TASK_STATUS.RUNNING)
				{
					animTask.Status = ANIMATION_TASK_STATUS.STOPPED;
				}
				
			}
			
			runningAnimationTasks.Clear();
		}
		
		private void clearAnimationTasks()
		{
			_absoluteAnimationTasks.Clear();
			_relativeAnimationTasks.Clear();
		}
		
		private IEnumerator runAnimationTask(TBAnimationTask animTask)
		{
			// A task is refused when it is null, invalid, already RUNNING, or when another task
			// with the same ID and type is registered as running.
			if(canRunAnimationTask(animTask))	// Check if task isn't already running or if it's valid
			{
				// A task stopped earlier is reset before it runs again.
				if(animTask.Status == ANIMATION_TASK_STATUS.STOPPED)
				{
					animTask.Reset();
				}
				
				if(markTaskAsStarted(animTask))
				{
					
					// Waits for the sound to load and to be scheduled to play before the first
					// frame is applied, so sound and motion begin together.
					yield return StartCoroutine(Co_LoadAndPlaySoundForTask(animTask));
					// A sound-only task ends here but stays RUNNING and registered until
					// markTaskAsStopped is called, which is what blocks a second start of the same
					// sound task.
					if(!animTask.IsSoundAnimation)
					{
						float curTime = 0;
						
						while(true)
						{
							curTime = Time.time;
							{
								if(animTask.Status == ANIMATION_TASK_STATUS.RUNNING)
								{
									if(animTask.AnimationType == TBAnimationType.ABSOLUTE)
									{
										applyFrameForAbsoluteAnimationTask(animTask, curTime);
									}
									else if(animTask.AnimationType == TBAnimationType.RELATIVE)
									{
										applyFrameForRelativeAnimationTask(animTask, curTime);
									}
									
									// After a finished pass the task either resets for another
									// repeat or becomes STOPPED; a STOPPED task leaves through the
									// else branch on the next frame, which removes it from the
									// running map.
									if(animTask.FinishedAtTime(curTime))
									{
										animTask.TimesExecuted++;
										
										if(animTask.ShouldRepeatAnimation)
										{
											animTask.Reset();
										}
										else
										{
											animTask.Status = ANIMATION_TASK_STATUS.STOPPED;
										}
									}
								}
								else
								{
									// Also reached when stopAllRunningAnimations set the status;
									// by then the map is already cleared, and this still unlocks
									// the task's sound.
									markTaskAsStopped(animTask);
									yield break;
								}
							}
							
							yield return null;
						}
					}
				}
				else
				{
					TBLog.LogWarning("Couldn't start animation task: " + animTask.AnimationTaskID);
					yield break;
				}
			}
		}
		
		private void applyFrameForAbsoluteAnimationTask(TBAnimationTask animTask, float realtime)
		{
			if(animTask != null && !_runningRelativeAnimationTasks.ContainsKey(animTask.AnimationTaskID)) // Safety checks
			{
				animTask.ApplyAnimationForTime(realtime);
			}
		}
		
		private void applyFrameForRelativeAnimationTask(TBAnimationTask animTask, float realTime)
		{
			if(animTask != null  && animTask is TBRelativeAnimationTask) // Safety checks
			{
				TBRelativeAnimationTask relativeAniamtionTask = (TBRelativeAnimationTask)animTask;
				
				// Links this relative task to the absolute task of the same object, so each frame
				// the relative motion starts from that object's absolute frame at the current
				// time.
				findAndAddAbsoluteAnimationTaskToRelativeAnimationTask(relativeAniamtionTask);
				
				if(relativeAniamtionTask.BelongingAbsoluteAnimationTask != null)
				{

					relativeAniamtionTask.SetStartAnimationFrame(relativeAniamtionTask.BelongingAbsoluteAnimationTask.GetAnimationFrameForTime(realTime));
				}
				else
				{
					// With no matching absolute task, the relative task starts from its own first
					// frame, and the warning repeats on every frame.
					relativeAniamtionTask.SetStartAnimationFrame(relativeAniamtionTask.FirstAnimationFrame);
					TBLog.LogWarning("Couldn't found absolute animation task: " + animTask.AnimationTaskID);
				}
				
				animTask.ApplyAnimationForTime(realTime);
			}
		}
		
		/// <summary>
		/// The link is looked up once and then kept: first among running absolute tasks by the
		/// shared task ID, otherwise in the full absolute list.
		/// </summary>
		private void findAndAddAbsoluteAnimationTaskToRelativeAnimationTask(TBRelativeAnimationTask relativeAnimTask)
		{
			if(relativeAnimTask.BelongingAbsoluteAnimationTask == null)
			{
				if(_runningAbsoluteAnimationTasks.ContainsKey(relativeAnimTask.AnimationTaskID))
				{
					relativeAnimTask.BelongingAbsoluteAnimationTask = (TBAbsoluteAnimationTask)_runningAbsoluteAnimationTasks[relativeAnimTask.AnimationTaskID];
				}
				else
				{
					foreach(TBAnimationTask animTask in _absoluteAnimationTasks)
					{
						if(animTask.AnimationTaskID.Equals(relativeAnimTask.AnimationTaskID))
						{
							relativeAnimTask.BelongingAbsoluteAnimationTask = (TBAbsoluteAnimationTask)animTask;
							break;
						}
					}
				}
			}
		}
		
		
		private bool canRunAnimationTask(TBAnimationTask animTask)
		{
			bool canRun = false;
			
			if(animTask != null && animTask.IsValid && animTask.Status != ANIMATION_TASK_STATUS.RUNNING)
			{
				if(animTask.AnimationType == TBAnimationType.ABSOLUTE && !_runningAbsoluteAnimationTasks.ContainsKey(animTask.AnimationTaskID))
				{
					canRun = true;
				}
				else if(animTask.AnimationType == TBAnimationType.RELATIVE  && !_runningRelativeAnimationTasks.ContainsKey(animTask.AnimationTaskID))
				{
					canRun = true;
				}
			}
			
			return canRun;
		}
		
		/// <summary>
		/// Registers the task in the running map for its type and sets it RUNNING; returns false
		/// when the ID is already registered or the type is neither ABSOLUTE nor RELATIVE.
		/// </summary>
		private bool markTaskAsStarted(TBAnimationTask animTask)
		{
			bool didMarkTaskAsStarted = false;
			
			if(animTask != null)
			{
				if(!_runningAbsoluteAnimationTasks.ContainsKey(animTask.AnimationTaskID) && animTask.AnimationType == TBAnimationType.ABSOLUTE)
				{
					animTask.Status = ANIMATION_TASK_STATUS.RUNNING;
					_runningAbsoluteAnimationTasks.Add(animTask.AnimationTaskID, animTask);
					
					didMarkTaskAsStarted = true;
				}
				else if(!_runningRelativeAnimationTasks.ContainsKey(animTask.AnimationTaskID) && animTask.AnimationType == TBAnimationType.RELATIVE)
				{
					animTask.Status = ANIMATION_TASK_STATUS.RUNNING;
					_runningRelativeAnimationTasks.Add(animTask.AnimationTaskID, animTask);
					
					didMarkTaskAsStarted = true;
				}
			}

			return didMarkTaskAsStarted;
		}
		
		/// <summary>
		/// Removes the task from its running map if present, then always sets it STOPPED and
		/// releases its sound lock; returns false only for a null task.
		/// </summary>
		private bool markTaskAsStopped(TBAnimationTask animTask)
		{
			bool didMarkTaskAsStopped = false;
			
			if(animTask != null)
			{
				if(animTask.AnimationType == TBAnimationType.ABSOLUTE && _runningAbsoluteAnimationTasks.ContainsKey(animTask.AnimationTaskID))
				{
					_runningAbsoluteAnimationTasks.Remove(animTask.AnimationTaskID);
					
					int count = 0;
					foreach(KeyValuePair<string, TBAnimationTask> pair in _runningAbsoluteAnimationTasks)
					{
						count += 1;
					}
				}
				else if(animTask.AnimationType == TBAnimationType.RELATIVE && _runningRelativeAnimationTasks.ContainsKey(animTask.AnimationTaskID))
				{
					_runningRelativeAnimationTasks.Remove(animTask.AnimationTaskID);
				}
				
				animTask.Status = ANIMATION_TASK_STATUS.STOPPED;
				
				// Reset Sound
				unlockSound(animTask.AnimationSoundId);
				stopSoundWithId(animTask.AnimationSoundId);
				
				didMarkTaskAsStopped = true;
			}
			
			return didMarkTaskAsStopped;
		}
		
		// Private Methods - Sprite
		private TBSprite getSpriteParentWithId(string spriteId)
		{
			TBSprite parent = null;
			
			// A null ID or an ID missing from the scene's sprites gives null.
			if(spriteId != null && config.SceneSprites.ContainsKey(spriteId))
			{
				parent = config.SceneSprites[spriteId];
			}
			
			return parent;
		}
		
		
		// Private Methods - Animation Tasks
		private TBAnimationTask getAnimationTaskWithId(string animationId, string taskId, List<TBAnimationTask> allAnimationTasks)
		{
			TBAnimationTask requiredAnimationTask = null;
			
			if(animationId != null && taskId != null)
			{
				foreach(TBAnimationTask task in allAnimationTasks)
				{
					if(task.AnimationID.Equals(animationId) && task.AnimationTaskID.Equals(taskId))
					{
						requiredAnimationTask = task;
						break;
					}
				}
			}
			
			return requiredAnimationTask;
		}
		
		// Private Methods - Sounds
		private void startTasksSounds(List<TBAnimationTask> tasks)
		{
			foreach(TBAnimationTask task in tasks)
			{
				if(task.EventType == TBEventType.ON_START) // Animation Task should play onStart?
				{
					if(task.AnimationSoundId != null) // Exists sound for this animation?
					{
						StartCoroutine(Co_LoadAndPlaySoundForTask(task));
					}
				}
			}
		}
		
		/// <summary>
		/// Unlocking before pausing lets StartAllSounds lock the same sound again and play it.
		/// </summary>
		private void pauseTasksSounds(List<TBAnimationTask> tasks)
		{
			foreach(TBAnimationTask task in tasks)
			{
				if(task.EventType == TBEventType.ON_START) // Animation Task should play onStart?
				{
					if(task.AnimationSoundId != null) // Exists sound for this animation?
					{
						unlockSound(task.AnimationSoundId); 
						pauseSoundWithId(task.AnimationSoundId);
					}
				}
			}
		}
		
		/// <summary>
		/// Skips the whole sound step when the task has no sound file, when another task holds its
		/// sound ID, or when ON_START sounds were turned off. The lock is taken before loading, so
		/// other tasks with that sound ID are refused while it loads.
		/// </summary>
		private IEnumerator Co_LoadAndPlaySoundForTask(TBAnimationTask animTask)
		{
			if(animTask.AnimationSoundFile != null && !soundLocked(animTask.AnimationSoundId) && !userStoppedSoundsForTask(animTask)) // Safety check
			{
				bool soundLockAquiredWithSuccess = lockSound(animTask.AnimationSoundId);
				
				AudioSource audioSource = getAudioSourceWithId(animTask.AnimationSoundId);
				if(audioSource == null) // Check if sound wasn't loaded
				{
					yield return StartCoroutine(Co_LoadSound(animTask));
					
					// Co_LoadSound registers the AudioSource before its download, so this finds it
					// even when the download failed; it is then played with no clip.
					_loadedSounds.TryGetValue(animTask.AnimationSoundId, out audioSource);
				}
				
				if(audioSource != null && soundLockAquiredWithSuccess) // Sound was loaded and can be played?
				{
					StartCoroutine(Co_playSound(audioSource));
				}
			}
		}
		
		/// <summary>
		/// Only tasks whose sound is not registered yet get a preload entry, so a second task
		/// sharing a sound ID does not wait on the first one's download.
		/// </summary>
		private IEnumerator Co_PreLoadSound(TBAnimationTask animTask)
		{
			if(animTask.AnimationSoundFile != null && !userStoppedSoundsForTask(animTask)) // Safety check
			{
				AudioSource audioSource = getAudioSourceWithId(animTask.AnimationSoundId);
				if(audioSource == null) // Check if sound wasn't loaded
				{
					if(!preload.ContainsKey(animTask.AnimationTaskID)) {
						preload.Add(animTask.AnimationTaskID,animTask);	
					}
					
					yield return StartCoroutine(Co_LoadSound(animTask));
				}
			}
			
			// Tasks without a sound file, or with ON_START sounds turned off, return at once and
			// never enter the preload map.
			yield break;
		}	
		
		
		
		/// <summary>
		/// Sounds are cached by sound ID, so tasks sharing a sound ID share one AudioSource, and
		/// its loop setting comes from the task that loaded it first.
		/// </summary>
		private IEnumerator Co_LoadSound(TBAnimationTask animTask)
		{
			if(!_loadedSounds.ContainsKey(animTask.AnimationSoundId)) // Check if sound wasn't loaded
			{
				AudioSource audioSource = gameObject.AddComponent<AudioSource>();
				audioSource.loop = animTask.LoopAnimationSound;
				
				// A pan level of 0 plays the sound as 2D, so its volume does not depend on its
				// position in the scene.
				audioSource.panLevel = 0;
				// The AudioSource is registered before the download yields, so another load for
				// the same ID started meanwhile sees it as loaded and does not create a second
				// one.
				_loadedSounds.Add(animTask.AnimationSoundId, audioSource);
				
				yield return null;
				
				string url = TBUtils.prepareFilePath(animTask.AnimationSoundFile.ItemFilePath);
				using(WWW www = new WWW(url))
				{
					yield return www;
					
					if(string.IsNullOrEmpty(www.error))
					{
						// Decoded as MPEG audio, neither 3D nor streamed.
						AudioClip clip = www.GetAudioClip(false, false, AudioType.MPEG);
						
						if(audioSource != null)
						{
							audioSource.clip = clip;
						}
						
						if(preload.ContainsKey(animTask.AnimationTaskID)) // Check if it needs to be preloaded
						{
						}
						else  // Check if it needs to be preloaded
						{
							TBLog.LogInfo("NotPreLoaded Sound with TaskID: "+animTask.AnimationTaskID+" from "+animTask.AnimationSoundFile.ItemFilePath);							
						}
					}
					else
					{
						TBLog.LogInfo("Failed to Load Sound with TaskID: "+animTask.AnimationTaskID+" from "+animTask.AnimationSoundFile.ItemFilePath);							
					}
				}		
				// Removed after both success and failure, so a failed download cannot block the
				// wait for preloads.
				preload.Remove(animTask.AnimationTaskID); // Remove preload Flag	
			}

		}
		
		/// <summary>
		/// True only for ON_START tasks while sounds are turned off; TOUCH tasks can still play
		/// sounds.
		/// </summary>
		private bool userStoppedSoundsForTask(TBAnimationTask animTask)
		{
			
			if(animTask.EventType == TBEventType.ON_START && backgroundSoundsDisabled)
			{
				
				return true;
			}
			
			return false;
		}
		
		/// <summary>
		/// Returns false when the ID is already locked, so only one caller holds a given sound ID
		/// at a time.
		/// </summary>
		private bool lockSound(string soundId)
		{
			bool lockAquired = false;
			
			if(!_lockedSounds.Contains(soundId))
			{
				_lockedSounds.Add(soundId);
				lockAquired = true;
			}
			
			return lockAquired;
		}
		
		private bool unlockSound(string soundId)
		{
			bool unlocked = false;
			
			if(_lockedSounds.Contains(soundId))
			{
				_lockedSounds.Remove(soundId);
				unlocked = true;
			}
			
			return unlocked;
		}
		
		private bool soundLocked(string soundId)
		{			
			return _lockedSounds.Contains(soundId);
		}
		
		
		private void stopSoundWithId(string soundId)
		{
			if(soundId != null)
			{
				if(_loadedSounds.ContainsKey(soundId))	// Was loaded?
				{
					AudioSource audioSource = _loadedSounds[soundId];
					if(audioSource != null) // Safety checks
					{
					}
				}
			}
		}
		
		/// <summary>
		/// Does nothing for a null ID or for a sound that was never loaded.
		/// </summary>
		private void pauseSoundWithId(string soundId)
		{
			if(soundId != null)
			{
				if(_loadedSounds.ContainsKey(soundId))	// Was loaded?
				{
					AudioSource audioSource = _loadedSounds[soundId];
					if(audioSource != null) // Safety checks
					{
						audioSource.Pause();
					}
				}
			}
		}
		
		private void playSoundWithId(string soundId)
		{
			
			if(soundId != null)
			{
				if(_loadedSounds.ContainsKey(soundId))	// Was loaded?
				{
					AudioSource audioSource = _loadedSounds[soundId];
					if(audioSource != null) 	// Safety checks
					{
						StartCoroutine(Co_playSound(audioSource));
					}
				}
			}
		}
		
		private IEnumerator Co_playSound(AudioSource audioSource)
		{
			//Adding a yield return null bypasses a weird bug where unpausing the app causes all sounds to play
			yield return null;
			
			if(audioSource != null)
			{
				audioSource.Play();
			}
		}
		
		/// <summary>
		/// Stops each source and destroys its clip and the component itself; the map is cleared
		/// afterwards because it cannot change while it is being enumerated.
		/// </summary>
		private void unloadAllSounds()
		{
			foreach(KeyValuePair<string, AudioSource> pair in _loadedSounds)
			{
				AudioSource audioSource = pair.Value;
				audioSource.Stop();
				
				Destroy(audioSource.clip);
				Destroy(audioSource);
			}
			
			_loadedSounds.Clear();
		}
		
		private void unlockAllSounds()
		{
			_lockedSounds.Clear();
		}
		
		/// <summary>
		/// Returns null for a null ID or for a sound that has not been registered by Co_LoadSound.
		/// </summary>
		private AudioSource getAudioSourceWithId(string soundId)
		{
			AudioSource audioSource = null;
			
			if(soundId != null)
			{
				if(_loadedSounds.ContainsKey(soundId))
				{
					audioSource = _loadedSounds[soundId];
				}
			}
			
			return audioSource;
		}

	}
}
