/*
 * CRUD plus WhatsApp notification operations: fetching pending ones in batches, marking one as
 * sent or failed, bulk creation, and an existence check.
 */
using Models;

namespace DataLayer.Interfaces;

public interface IWhatsAppNotificationRepository : ICrudRepository<WhatsAppNotification>
{
    /// <summary>
    /// Callers that omit batchSize get a batch size of 100.
    /// </summary>
    Task<IEnumerable<WhatsAppNotification>> GetPendingAsync(DateTime asOf, int batchSize = 100);
    Task<bool> MarkAsSentAsync(Guid id, string messageSid);
    Task<bool> MarkAsFailedAsync(Guid id, string error);
    Task<int> CreateBulkAsync(IEnumerable<WhatsAppNotification> notifications);
    Task<bool> ExistsAsync(Guid userId, string type, Guid? relatedEntityId);
}
