/*
 * Builds, on its first request, one list of request and response message types, and hands back
 * that same list on every later call. The list mixes paired types, such as AuthenticationRequest
 * with AuthenticationResponse, with requests that have no response entry, such as
 * DeleteGroupRequest. It also holds the LanvaniaRequest and LanvaniaResponse types next to the
 * specific ones. The types are returned in the order written.
 */
using System;
using System.Collections.Generic;
using Lanvania.Services.RequestsAndResponses;
using QuaviTix.Network;

public static class ActivitiesKnownTypesProvider 
{
	/// <summary>
	/// Null until the first GetKnownTypes call fills it, and never reassigned after that.
	/// </summary>
	static List<Type> _knownTypes;
	
	/// <summary>
	/// Callers get the cached List itself, typed as IEnumerable, so the first call and every later
	/// call return the same object.
	/// </summary>
	public static IEnumerable<Type> GetKnownTypes() 
	{
		// The null check means the list is built only while the field is still unset.
		if (_knownTypes == null)
		{
			// Pairs do not always match by name: ListMediaServersByTokenRequest sits next to
			// ListInstitutionMediaServersResponse, and StudentImportDefFileRequest next to
			// StudentImportDefResponse.
			_knownTypes = new List<Type>
			{ 
				typeof(AssignStudentsRequest),
				typeof(AssignStudentsResponse),
				typeof(AuthenticationRequest),
				typeof(AuthenticationResponse),
				typeof(CreateGroupRequest),
				typeof(CreateGroupResponse),
				typeof(CreateInstitutionRequest),
				typeof(CreateInstitutionResponse),
				typeof(CreateStudentsRequest),
				typeof(CreateStudentsResponse),
				typeof(CreateUsersRequest),
				typeof(CreateUsersResponse),
				typeof(DeleteGroupRequest),
				typeof(DeleteInstitutionRequest),
				typeof(DeleteUsersRequest),
				typeof(FeatureRequest),
				typeof(FeatureResponse),
				typeof(GetActivityMediaRequest),
				typeof(GetActivityMediaResponse),
				typeof(GetActivityPrintoutRequest),
				typeof(GetActivityPrintoutResponse),
				typeof(GetNextActivityRequest),
				typeof(GetNextActivityResponse),
				typeof(LanvaniaRequest),
				typeof(LanvaniaResponse),
				typeof(ListActivitiesRequest),
				typeof(ListActivitiesResponse),
				typeof(ListDataSetsRequest),
				typeof(ListDataSetsResponse),
				typeof(ListGroupsExRequest),
				typeof(ListGroupsExResponse),
				typeof(ListInstitutionsExRequest),
				typeof(ListInstitutionsExResponse),
				typeof(ListMediaServersByTokenRequest),
				typeof(ListInstitutionMediaServersResponse),
				typeof(ListPhotosRequest),
				typeof(ListPhotosResponse),
				typeof(ListSequenceLogEntriesRequest),
				typeof(ListSequenceLogEntriesResponse),
				typeof(ListStudentsExRequest),
				typeof(ListStudentsExResponse),
				typeof(ListLicensedStudentGroupsRequest),
				typeof(ListLicensedStudentGroupsResponse),
				typeof(ListStrandPositionRequest),
				typeof(ListStrandPositionResponse),
				typeof(ListStudentGroupsExRequest),
				typeof(ListStudentGroupsExResponse),
				typeof(ListUnassignedStudentsRequest),
				typeof(ListUnassignedStudentsResponse),
				typeof(ListUsersExRequest),
				typeof(ListUsersExResponse),
				typeof(LogRequest),
				typeof(LogResponse),
				typeof(LoadSettingRequest),
				typeof(LoadSettingResponse),
				typeof(MachineAuthorizationTokenRequest),
				typeof(MachineAuthorizationTokenResponse),
				typeof(PingRequest),
				typeof(PingResponse),
				typeof(RemoveStudentFromUnassignedRequest),
				typeof(SaveActivityProgressRequest),
				typeof(SessionTerminatedRequest),
				typeof(SessionTokenRequest),
				typeof(SessionTokenResponse),
				typeof(RequiredSharedCodeVersionRequest),
				typeof(RequiredSharedCodeVersionResponse),
				typeof(StartStudentRequest),
				typeof(StartStudentResponse),
				typeof(StudentAccountAuthenticationRequest),
				typeof(StudentAuthenticationRequest),
				typeof(StudentAuthenticationResponse),
				typeof(StudentImportDefFileRequest),
				typeof(StudentImportDefResponse),
				typeof(StoreRecordingsRequest),
			};
		}
		
		return _knownTypes;
	}
}
