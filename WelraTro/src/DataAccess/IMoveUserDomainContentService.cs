/*
 * Named service that moves content per a command, or summarizes it, both yielding MoveContentInfo
 * sequences.
 */
using System.Collections.Generic;

namespace WelraTro.DataAccess
{
	public interface IMoveUserDomainContentService
	{
		string Name { get; }
		IEnumerable<MoveContentInfo> MoveTo(MoveUserDomainContentCommand command);
		IEnumerable<MoveContentInfo> GetInfo(MoveUserDomainContentSummaryQuery command);
	}
}
