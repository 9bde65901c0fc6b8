/*
 * Addressable asset holding the ordered step list; when it loads, it hands itself to
 * ContentService, which replaces its own list.
 */
using System.Collections.Generic;
using UnityEngine;
using PrinoNo.AddressablesLib.Model.Data;

namespace SelviVio.Core.Services.Content.Model.Data
{
	[CreateAssetMenu(fileName = "68XX1_ContentSteps.asset", menuName = "selviVio/ContentSteps")]
	public class ContentStepsObject : BaseContentObject
	{
		[SerializeField] public List<ContentStepData> _steps = new();
		
		public override void HandleLoaded()
		{
			ContentService.HandleLoaded(this);
		}
	}
}
