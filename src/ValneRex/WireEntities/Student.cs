/*
 * Holds a student's account, profile, language and membership details as plain settable
 * properties, with no validation and no defaults beyond the language's own.
 */
using QuaviTix;
using UnityEngine;

namespace ValneRex.WireEntities
{
	public class Student
	{
		private string userName;
		public string UserName
		{
			get { return this.userName; }
			set { this.userName = value; }
		}

		/// <summary>
		/// Stored and returned exactly as set; nothing here hashes or masks it.
		/// </summary>
		private string password;
		public string Password
		{
			get { return this.password; }
			set { this.password = value; }
		}

		private string firstName;
		public string FirstName
		{
			get { return this.firstName; }
			set { this.firstName = value; }
		}

		private string lastName;
		public string LastName
		{
			get { return this.lastName; }
			set { this.lastName = value; }
		}

		/// <summary>
		/// A string, so grade values are free text rather than numbers.
		/// </summary>
		private string gradeLevel;
		public string GradeLevel
		{
			get { return this.gradeLevel; }
			set { this.gradeLevel = value; }
		}

		private string firstLanguage;
		public string FirstLanguage
		{
			get { return this.firstLanguage; }
			set { this.firstLanguage = value; }
		}

		private string writtenLanguage;
		public string WrittenLanguage
		{
			get { return this.writtenLanguage; }
			set { this.writtenLanguage = value; }
		}

		/// <summary>
		/// The getter hands out the stored array itself, so changing its elements changes this
		/// student. It is null until set.
		/// </summary>
		private string[] organizationIDs;
		public string[] OrganizationIDs
		{
			get { return this.organizationIDs; }
			set { this.organizationIDs = value; }
		}

		private string[] groupIDs;
		public string[] GroupIDs
		{
			get { return this.groupIDs; }
			set { this.groupIDs = value; }
		}

		/// <summary>
		/// Defaults to false, so a student counts as opted out unless this is set to true.
		/// </summary>
		private bool lexileOptIn;
		public bool LexileOptIn
		{
			get { return this.lexileOptIn; }
			set { this.lexileOptIn = value; }
		}
	}
}
