/*
 * Reads and writes Instructor rows through the shared Entity Framework context, returning fallback
 * values after logging any exception instead of propagating it. Reads are untracked, and AddAsync
 * and UpdateAsync save the entity as given, without filling in an id or any timestamps. Deletion
 * is soft: the row is kept and only IsActive and UpdatedAt change. No read filters on IsActive, so
 * deactivated instructors still appear in every query.
 */
using DataLayer.Interfaces;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Models;

namespace DataLayer.Services
{
    public class InstructorRepository : IInstructorRepository
    {
        private readonly OnlineEducationContext _context;
        private readonly ILogger<InstructorRepository> _logger;

        public InstructorRepository(OnlineEducationContext context, ILogger<InstructorRepository> logger)
        {
            _context = context;
            _logger = logger;
        }

        /// <summary>
        /// Returns null for both a missing id and a failed query; deactivated instructors are still
        /// found.
        /// </summary>
        public async Task<Instructor> GetByIdAsync(Guid id)
        {
            try
            {
                return await _context.Instructors
                    .Where(i => i.Id == id)
                    .AsNoTrackingWithIdentityResolution()
                    .FirstOrDefaultAsync();
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error in GetByIdAsync");
                return null!;
            }
        }

        /// <summary>
        /// Returns every instructor, including those DeleteAsync has deactivated.
        /// </summary>
        public async Task<IEnumerable<Instructor>> GetAllAsync()
        {
            try
            {
                return await _context.Instructors
                    .AsNoTrackingWithIdentityResolution()
                    .ToListAsync();
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error in GetAllAsync");
                return Enumerable.Empty<Instructor>();
            }
        }

        /// <summary>
        /// No id or timestamp defaults are applied here, unlike the enrollment repository; whatever
        /// the entity carries is inserted.
        /// </summary>
        public async Task<Instructor> AddAsync(Instructor entity)
        {
            try
            {
                _context.Instructors.Add(entity);
                await _context.SaveChangesAsync();
                return entity;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error in AddAsync");
                return null!;
            }
        }

        public async Task<Instructor> UpdateAsync(Instructor entity)
        {
            try
            {
                // Marks all properties modified, so a partially filled entity overwrites the
                // stored columns with its own values.
                _context.Instructors.Update(entity);
                await _context.SaveChangesAsync();
                return entity;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error in UpdateAsync");
                return null!;
            }
        }

        public async Task<bool> DeleteAsync(Guid id)
        {
            try
            {
                _logger.LogInformation("Attempting to soft delete instructor with ID: {InstructorId}", id);

                // Loaded with tracking, so the changes below are picked up by the context.
                var instructor = await _context.Instructors
                    .FirstOrDefaultAsync(i => i.Id == id);

                if (instructor == null)
                {
                    _logger.LogWarning("Cannot delete - Instructor not found with ID: {InstructorId}", id);
                    return false;
                }

                _logger.LogInformation("Soft deleting instructor (setting IsActive = false) with ID: {InstructorId}", id);
                // Soft delete keeps the row and only flips the flag, so calling this twice still
                // returns true and just refreshes UpdatedAt.
                instructor.IsActive = false;
                instructor.UpdatedAt = DateTime.UtcNow;
                // The entity is already tracked, so this call re-marks every column modified and
                // the save writes the full row.
                _context.Instructors.Update(instructor);
                await _context.SaveChangesAsync();
                _logger.LogInformation("Instructor soft deleted successfully with ID: {InstructorId}", id);
                return true;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error in DeleteAsync for InstructorId: {InstructorId}", id);
                return false;
            }
        }

        /// <summary>
        /// Returns a list, so zero or several instructors per user are both possible; inactive ones
        /// are included.
        /// </summary>
        public async Task<IEnumerable<Instructor>> GetByUserIdAsync(Guid userId)
        {
            try
            {
                return await _context.Instructors
                    .Where(i => i.UserId == userId)
                    .AsNoTrackingWithIdentityResolution()
                    .ToListAsync();
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error in GetByUserIdAsync");
                return Enumerable.Empty<Instructor>();
            }
        }
    }
}
