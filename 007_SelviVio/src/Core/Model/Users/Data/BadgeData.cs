/*
 * Per-user session record with DataId 1 that stores a badge in two Firestore arrays rather than in
 * named fields. One int slot holds the company category, and five string slots hold company, name,
 * photo url, position and special category. Each property maps to a fixed slot index: getters read
 * through GetOrDefault and turn null into an empty string, and setters first grow the array to fit
 * the index, then write.
 */
using System;
using Firebase.Firestore;
using SelviVio.Core.Model.Users.Utils;
using SelviVio.Libs.SerializationLib.Model.Data.Stored.User;
using PrinoNo.CoreLib.Utils.DotnetOnlyBased;

namespace SelviVio.Core.Model.Users.Data
{
	[FirestoreData]
	public class BadgeData : SessionUserData
	{
		/// <summary>
		/// Indexes IntArray only; CompanyIndex also uses 0 but indexes StringArray, so the two
		/// slots are separate.
		/// </summary>
		const int CompanyCategoryIndex = 0;
		const int CompanyIndex = 0;
		const int NameIndex = 1;
		const int PhotoUrlIndex = 2;
		const int PositionIndex = 3;
		const int SpecialCategoryIndex = 4;

		/// <summary>
		/// The slot order defined by the constants above is the stored layout; renumbering them
		/// changes which value existing documents map to.
		/// </summary>
		[FirestoreProperty]
		public int[] IntArray { get; set; } = Array.Empty<int>();

		[FirestoreProperty]
		public string[] StringArray { get; set; } = Array.Empty<string>();

		public BadgeData() => DataId = 1;

		
		public int CompanyCategory
		{
			get => IntArray.GetOrDefault(CompanyCategoryIndex);
			set => SetInt(CompanyCategoryIndex, value);
		}

		public string Company
		{
			// The coalesce keeps every string getter non-null, even for a slot that was never
			// written.
			get => StringArray.GetOrDefault(CompanyIndex) ?? string.Empty;
			set => SetString(CompanyIndex, value);
		}

		public string Name
		{
			get => StringArray.GetOrDefault(NameIndex) ?? string.Empty;
			set => SetString(NameIndex, value);
		}

		public string PhotoUrl
		{
			get => StringArray.GetOrDefault(PhotoUrlIndex) ?? string.Empty;
			set => SetString(PhotoUrlIndex, value);
		}

		public string Position
		{
			get => StringArray.GetOrDefault(PositionIndex) ?? string.Empty;
			set => SetString(PositionIndex, value);
		}

		public string SpecialCategory
		{
			get => StringArray.GetOrDefault(SpecialCategoryIndex) ?? string.Empty;
			set => SetString(SpecialCategoryIndex, value);
		}

		
		public string GetInfo() => UserInfoUtil.GetInfo(Position, Company);

		/// <summary>
		/// Grows the array to exactly index + 1 and copies the old values; new slots read 0. For
		/// example, setting index 0 on an empty array gives a one-element array.
		/// </summary>
		void SetInt(int index, int value)
		{
			if (IntArray.Length <= index)
			{
				var newInts = new int[index + 1];
				Array.Copy(IntArray, newInts, IntArray.Length);
				IntArray = newInts;
			}

			IntArray[index] = value;
		}

		/// <summary>
		/// Grows the array the same way as SetInt. Skipped slots stay null, e.g. setting Position
		/// (index 3) on an empty array leaves slots 0 to 2 null, which the getters report as empty
		/// strings.
		/// </summary>
		void SetString(int index, string value)
		{
			if (StringArray.Length <= index)
			{
				var newStrings = new string[index + 1];
				Array.Copy(StringArray, newStrings, StringArray.Length);
				StringArray = newStrings;
			}

			StringArray[index] = value;
		}
	}
}
