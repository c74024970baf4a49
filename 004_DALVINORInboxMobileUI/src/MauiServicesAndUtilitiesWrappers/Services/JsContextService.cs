/*
 * Gets a page element's position from JavaScript. GetElementPosition posts a
 * GetElementCoordinatesMessage with the selector, then waits on a completion source that the
 * JavaScript-invokable RegisterResult completes with the point.
 */
using System.Drawing;
using PointF = System.Drawing.PointF;
using DALVINOR.Inbox.Mobile.Core.Interfaces;
using DALVINOR.Inbox.Mobile.Core.Messages;
using DALVINOR.Inbox.Mobile.Infrastructure.Authorization;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.JSInterop;

namespace DALVINOR.Inbox.Mobile.UI.MauiServicesAndUtilitiesWrappers.Services;

public class JsContextService : IJsContextService
{
    private TaskCompletionSource<PointF> _tcs;
    /// <summary>
    /// The lock admits one request at a time because every request shares the single _tcs field; a
    /// second caller waits until the first has its point.
    /// </summary>
    private readonly SemaphoreLocker _semaphore = new();

    public async Task<PointF> GetElementPosition(string elementSelector)
    {
        return await _semaphore.LockAsync(async () =>
        {
            _tcs = new TaskCompletionSource<PointF>();
            WeakReferenceMessenger.Default.Send(new GetElementCoordinatesMessage
            {
                ElementSelector = elementSelector
            });
            return await _tcs.Task;
        });
    }

    [JSInvokable]
    public void RegisterResult(PointF point)
    {
        _tcs.SetResult(point);
    }
}
