/*
 * One serialized loading step. A Scene step uses the scene reference, load mode and unload flag. A
 * ContentObject step uses the content reference, and any other kind downloads the keys listed in
 * the dependency text.
 */
using System;
using SelviVio.Core.Services.Content.Model.Enumerations;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.ResourceManagement.ResourceProviders;
using UnityEngine.SceneManagement;
using PrinoNo.AddressablesLib.Model.Data;

namespace SelviVio.Core.Services.Content.Model.Data
{
	[Serializable]
	public class ContentStepData
	{
		/// <summary>
		/// Every step matches exactly one of these predicates, which split the list between the
		/// scene coroutine and the non-scene chain.
		/// </summary>
		public static readonly Predicate<ContentStepData> PredicateIsSceneKind = s => s._stepKind == StepKind.Scene;
		public static readonly Predicate<ContentStepData> PredicateIsNonSceneKind = s => s._stepKind != StepKind.Scene;

		/// <summary>
		/// Set when the scene load starts and used later to unload it.
		/// </summary>
		public AsyncOperationHandle<SceneInstance> SceneHandle { get; set; }
		
		[SerializeField] public StepKind _stepKind;
		[SerializeField] public AssetReferenceT<BaseContentObject> _contentReference;
		[SerializeField] public TextAsset _dependencies;
		
		[SerializeField] public AssetReference _sceneReference;
		[SerializeField] public float _progressFactor = 1f;
		[SerializeField] public LoadSceneMode _loadSceneMode = LoadSceneMode.Additive;
		[SerializeField] public bool _toUnloadScene = true;
	}
}
