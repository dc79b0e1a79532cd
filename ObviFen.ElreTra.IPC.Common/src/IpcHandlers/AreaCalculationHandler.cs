using ObviFen.ElreTra.IPC.Common.Payloads;

namespace ObviFen.ElreTra.IPC.Common.IpcHandlers;

public class AreaCalculationHandler : IIpcHandler
{
	public IEnumerable<Type> HandledMessageTypes => [typeof(AreaCalculationRequest)];

	/// <summary>
	/// The polygon's area by the shoelace formula; the points may run either way round.
	/// </summary>
	public Task<object> HandleIpcRequest(object request)
	{
		var points = ((AreaCalculationRequest)request).Points;
		var sum = 0.0;
		for (var i = 0; i < points.Count; i++)
		{
			var next = points[(i + 1) % points.Count];
			sum += points[i].X * next.Y - next.X * points[i].Y;
		}
		return Task.FromResult<object>(new AreaCalculationResponse { Area = Math.Abs(sum) / 2 });
	}
}
