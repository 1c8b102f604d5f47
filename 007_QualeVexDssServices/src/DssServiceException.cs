/*
 * Exceptions carrying a service Status, with ForbiddenException also unpacking detail data.
 */
using System;
using System.Linq;
using QualeVex.Dss.V1;
using Google.Protobuf.WellKnownTypes;

namespace QualeVex.Dss.Services
{
	public class DssServiceException : Exception
	{
		public DssServiceException(Status status)
			: base(status.Message)
		{
			Status = status;
		}

		public Status Status { get; }
	}

	public class ForbiddenException : DssServiceException
	{
		public ForbiddenException(Status status)
			: base(status)
		{
			// Status.Details must hold an entry whose first item packs ForbiddenDetails, otherwise
			// construction throws.
			ForbiddenDetails = status.Details.First().Unpack<ForbiddenDetails>();
		}

		public ForbiddenDetails ForbiddenDetails { get; }
	}
}
