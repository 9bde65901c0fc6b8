/*
 * Loads game content in two chains that interleave. A non-scene chain works through the step list
 * one step at a time, loading a content object or downloading a dependency list. A scene coroutine
 * loads the target scene once every earlier non-scene step is done. The step list comes from a
 * steps asset fetched by address, and its HandleLoaded places both cursors. LoadToNextScene
 * advances the scene target and restarts both chains, and ResumeLoading is also the retry path
 * after failures. All state is static, but coroutines run on the service Instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SelviVio.Core.Constants;
using SelviVio.Core.Model.Local;
using SelviVio.Core.Model.Local.Data;
using SelviVio.Core.Model.Shared;
using SelviVio.Core.Services.Content.Model.Data;
using SelviVio.Core.Services.Content.Model.Enumerations;
using SelviVio.Core.Services.Content.Model.Utils;
using PrinoNo.AddressablesLib.Model.Data;
using PrinoNo.AssFramework.App.Modules.Debug;
using PrinoNo.AssFramework.Core.Services;
using PrinoNo.CoreLib.Patterns;
using PrinoNo.CoreLib.Utils.UnityBased;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.ResourceManagement.ResourceProviders;
using UnityEngine.SceneManagement;

namespace SelviVio.Core.Services.Content
{
	public class ContentService : BaseMonoService<ContentService>
	{
		/// <summary>
		/// Raised on each even failure count that is not a multiple of nine, and HandleNumFails
		/// does not resume loading in that case.
		/// </summary>
		public static event Action OnLoadingFail = () => { };
		
		
		/// <summary>
		/// Seconds of Time.time after which the time half of GetProgress reaches 1.
		/// </summary>
		private const float ReferenceLoadTime = 600f;
		
		private const float FailDelay = 1f;
		private const int FailDelayMs = (int)(FailDelay * 1000);
		
		/// <summary>
		/// Both limits are applied with modulo, so they repeat. The cache clear comes at 9, 18, 27
		/// and the message at 2, 4, 6; at 18 the cache branch wins because it is checked first.
		/// </summary>
		private const int NumFailsToShowMessage = 2;
		private const int NumFailsToCleanCache = 9;
		
		
		private static SpecialValuesData SpecialValues => LocalModel.GetOrInit<SpecialValuesData>(LocalDataKinds.SpecialValues);
		private static string ContentStepsAddress => SharedModel.StartEventData._contentStepsAddress;

		/// <summary>
		/// Stays empty until the steps asset loads, and that emptiness is what makes
		/// ResumeNonSceneSteps fetch the asset first.
		/// </summary>
		private static List<ContentStepData> Steps { get; } = new();
		private static int LastSuccessSceneStep { get; set; }
		/// <summary>
		/// Index of the non-scene step in progress; it is -1 before the list exists and Steps.Count
		/// once every non-scene step is done.
		/// </summary>
		private static int CurrentNonSceneStep { get; set; } = -1;
		private static float LoadingStartTime { get; set; }
		private static Func<float> FuncNonSceneProgress { get; set; } = () => 0f;
		private static Func<float> FuncSceneProgress { get; set; } = () => 0f;
		private static bool NeedSceneCoroutine { get; set; }
		/// <summary>
		/// Index of the next scene step to load, or -1 when no scene step follows the last loaded
		/// one.
		/// </summary>
		private static int TargetSceneStep { get; set; }
		private static int NumFails { get; set; }
		private static bool IsNonSceneChainRunning { get; set; }
		
		
		public static void Init()
		{
			ClearCacheIfNewVersion();
		}
		
		/// <summary>
		/// The target moves on from the last loaded scene before that scene is unloaded through its
		/// stored handle, and the flags reset before the chains restart.
		/// </summary>
		public static void LoadToNextScene()
		{
			ResetLoadToNextValues();
			IncrementScenesSteps();
			UnloadPreviousSceneIfNeed();
			ResumeLoading();
		}
		
		public static void ResumeLoading()
		{
			StartSceneCoroutineIfNeed();
			ResumeNonSceneSteps();
		}
		
		/// <summary>
		/// Runs through the steps asset's HandleLoaded, before Load invokes its success callback,
		/// so the cursors are set before LoadCurrentNonScene reads them.
		/// </summary>
		public static void HandleLoaded(ContentStepsObject obj)
		{
			Steps.Clear();
			Steps.AddRange(obj._steps);
			
			IncrementScenesSteps();
			IncrementNonSceneStep();
		}
		
		public static float GetProgress()
		{
			var stepsProgress = CalculateStepsProgress();
			// The result averages weighted step progress with elapsed time: steps at 0.5 after 60
			// s give (0.5 + 0.1) × 0.5 = 0.3.
			var timeProgress = Mathf.Clamp01((Time.time - LoadingStartTime) / ReferenceLoadTime);
			return (stepsProgress + timeProgress) * 0.5f;
		}
		
		private static void ClearCacheIfNewVersion()
		{
			// The new version is saved before the cache is cleared, so the clear happens once per
			// app version.
			if (SpecialValues.LastContentVersion != Values.AppVersion)
			{
				SpecialValues.LastContentVersion = Values.AppVersion;
				LocalModel.Save(SpecialValues);
				
				Caching.ClearCache();
			}
		}

		private static void ResetLoadToNextValues()
		{
			NumFails = 0;
			LoadingStartTime = Time.time;
			NeedSceneCoroutine = true;
		}

		private static void IncrementScenesSteps()
		{
			// The search starts one past the last loaded scene. With no list yet, the target is a
			// placeholder 0 that HandleLoaded recomputes.
			if (Steps.Count > 0)
			{
				TargetSceneStep = Steps.FindIndex(LastSuccessSceneStep + 1, ContentStepData.PredicateIsSceneKind);
			}
			else
			{
				LastSuccessSceneStep = -1;
				TargetSceneStep = 0;
			}
		}
		
		private static void IncrementNonSceneStep()
		{
			// Steps.Count marks the chain as finished. With 5 steps and current 4 it becomes 5,
			// and a FindIndex miss (-1) is mapped to the same value.
			if (CurrentNonSceneStep + 1 < Steps.Count)
			{
				CurrentNonSceneStep = Steps.FindIndex(CurrentNonSceneStep + 1, ContentStepData.PredicateIsNonSceneKind);
				CurrentNonSceneStep = CurrentNonSceneStep < 0 ? Steps.Count : CurrentNonSceneStep;
			}
			else
			{
				CurrentNonSceneStep = Steps.Count;
			}
		}

		private static void UnloadPreviousSceneIfNeed()
		{
			if (LastSuccessSceneStep >= 0)
			{
				var step = Steps[LastSuccessSceneStep];
				if (step._toUnloadScene)
				{
					Addressables.UnloadSceneAsync(step.SceneHandle);
				}
			}
		}

		private static void StartSceneCoroutineIfNeed()
		{
			// The flag is cleared before starting so only one scene coroutine runs; a failed scene
			// load sets it again so the next resume restarts it.
			if (NeedSceneCoroutine)
			{
				NeedSceneCoroutine = false;
				Instance.StartCoroutine(SceneCoroutine());
			}
		}
		
		private static void ResumeNonSceneSteps()
		{
			// This stops a resume from starting a second chain while one is running. The flag
			// drops when the chain runs out of steps or a Load fails.
			if (IsNonSceneChainRunning)
			{
				return;
			}
			IsNonSceneChainRunning = true;
			if (Steps.Count > 0)
			{
				LoadCurrentNonScene();
			}
			else
			{
				// Fetches the step list first; its success callback then starts the first
				// non-scene step.
				Load<ContentStepsObject>(ContentStepsAddress, LoadCurrentNonScene, HandleLoadingFail);
			}
		}

		private static void LoadCurrentNonScene()
		{
			// An index of Steps.Count or -1 means nothing is left, which ends the chain.
			if (CurrentNonSceneStep < Steps.Count && CurrentNonSceneStep >= 0)
			{
				var step = Steps[CurrentNonSceneStep];
				if (step._stepKind == StepKind.ContentObject)
				{
					Load<BaseContentObject>(step._contentReference.RuntimeKey, LoadNextNonScene, HandleLoadingFail);
				}
				else
				{
					DownloadDependencies(step._dependencies, LoadNextNonScene);
				}

#pragma warning disable CS0162
				if (DebugModule.UseSpecialLog || Application.isEditor)
				{
					Debug.Log($"LoadCurrentNonScene :: <color=green>{CurrentNonSceneStep}</color> {DateTime.Now.ToLongTimeString()} {Time.frameCount}");
				}
#pragma warning restore CS0162
			}
			else
			{
				IsNonSceneChainRunning = false;
			}
		}
		
		private static void LoadNextNonScene()
		{
			IncrementNonSceneStep();
			LoadCurrentNonScene();
		}

		private static void HandleLoadingFail()
		{
			// A failure is counted only while the scene load is pending or the target scene still
			// waits on non-scene steps; otherwise loading simply resumes.
			if (NeedSceneCoroutine || CurrentNonSceneStep < TargetSceneStep)
			{
				HandleNumFails();
			}
			else
			{
				ResumeLoading();
			}
		}

		private static void HandleNumFails()
		{
			NumFails++;
			if (NumFails % NumFailsToCleanCache == 0)
			{
				Caching.ClearCache(); 
				ResumeLoading();
			}
			else if (NumFails % NumFailsToShowMessage == 0)
			{
				OnLoadingFail();
			}
			else
			{
				ResumeLoading();
			}
		}

		/// <summary>
		/// Callers learn the outcome only through the callbacks. The asset's own HandleLoaded runs
		/// before onSuccess. On failure the chain flag is cleared after the delay, so the resume
		/// reached through onFail can restart the chain.
		/// </summary>
		private static async void Load<TObject>(object key, Action onSuccess, Action onFail) where TObject : BaseContentObject
		{
			var handle = Addressables.LoadAssetAsync<TObject>(key);
			FuncNonSceneProgress = () => handle.PercentComplete;
			await handle.Task;
			if (handle.Status == AsyncOperationStatus.Succeeded)
			{
				handle.Result.HandleLoaded();
				onSuccess();
			}
			else
			{
				await Task.Delay(FailDelayMs);
				IsNonSceneChainRunning = false;
				onFail();
			}
		}
		
		/// <summary>
		/// Each key is downloaded separately so progress can show per-key fractions, and an empty
		/// list calls onSuccess at once. The loop moves on as each handle completes, without
		/// reading its status.
		/// </summary>
		private static async void DownloadDependencies(TextAsset textAsset, Action onSuccess)
		{
			var keysToLoad = DependenciesUtil.GetKeys(textAsset);
			var numToLoad = keysToLoad.Count;
			for (var i = 0; i < numToLoad; i++)
			{
				var keysPortion = new List<string> { keysToLoad[i] };
				var handle = Addressables.DownloadDependenciesAsync(keysPortion, Addressables.MergeMode.Union, true);
				var numLoaded = i;
				// Copies i so the closure keeps this iteration's count.
				FuncNonSceneProgress = () => CalculateDependenciesProgress(numLoaded, numToLoad, handle);
				await handle.Task;
			}
			onSuccess();
		}

		private static float CalculateDependenciesProgress(int numLoaded, int numToLoad, AsyncOperationHandle handle)
		{
			// The handle is auto-released when done, so an invalid handle counts as complete. With
			// 2 of 5 done and the third at 0.5, the result is 2.5 / 5 = 0.5.
			var localProgress = handle.IsValid() ? handle.GetDownloadStatus().Percent : 1f;
			return (numLoaded + localProgress) * 1f / numToLoad;
		}
		
		private static float CalculateStepsProgress()
		{
			var sum = 0f;
			var factorSum = 0f;
			// Covers steps from the last loaded scene up to, not including, the target scene,
			// skipping out-of-range indices; a -1 target yields 0. With factors 1 and 3 at
			// progress 1 and 0.5, the result is 2.5 / 4 = 0.625.
			for (var i = LastSuccessSceneStep; i < TargetSceneStep; i++)
			{
				if (i >= 0 && i < Steps.Count)
				{
					var step = Steps[i];
					factorSum += step._progressFactor;
					sum += step._progressFactor * CalculateStepProgress(step._stepKind, i);
				}
			}
			return factorSum > 0 ? sum / factorSum : 0f;
		}
		
		private static float CalculateStepProgress(StepKind kind, int index)
		{
			if (kind == StepKind.Scene)
			{
				return TargetSceneStep == index
					? FuncSceneProgress()
					: 1f;
			}
			else
			{
				// Steps before the cursor are done and those after it untouched; the current one
				// reports the live load or download fraction.
				return index < CurrentNonSceneStep
					? 1f
					: index > CurrentNonSceneStep
						? 0f
						: FuncNonSceneProgress();
			}
		}
		
		private static IEnumerator SceneCoroutine()
		{
			FuncSceneProgress = () => 0f;
			// Waits until the non-scene cursor has passed the target, so every non-scene step
			// before that scene is finished.
			yield return new WaitUntil(() => TargetSceneStep >= 0 && CurrentNonSceneStep > TargetSceneStep);

			var step = Steps[TargetSceneStep];
			var key = step._sceneReference.RuntimeKey;
			var loadMode = step._loadSceneMode;
			const bool activateOnLoad = true;
			const int priority = 100;
			var handle = Addressables.LoadSceneAsync(key, loadMode, activateOnLoad, priority);
				
			FuncSceneProgress = () => handle.PercentComplete;

			// Stored so UnloadPreviousSceneIfNeed can unload this scene on the next
			// LoadToNextScene.
			step.SceneHandle = handle;
			// Status stays None until the load ends, whether it succeeded or failed.
			yield return new WaitWhile(() => handle.Status == AsyncOperationStatus.None);
			
			if (handle.Status == AsyncOperationStatus.Succeeded)
			{
				LastSuccessSceneStep = TargetSceneStep;
				SceneManager.SetActiveScene(handle.Result.Scene);
			}
			else
			{
				yield return CoroutinesUtil.GetWaitForSeconds(FailDelay);

				// Set before HandleLoadingFail so the failure is counted and a resume starts a
				// fresh coroutine.
				NeedSceneCoroutine = true;
				HandleLoadingFail();
			}
		}
	}
}
