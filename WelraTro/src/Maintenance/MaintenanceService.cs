/*
 * Stores, lists and deletes maintenance requests through the repository, running each operation in
 * a unit-of-work scope: writes go through CreateAndSaveChanges and reads through CreateReadOnly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WelraTro.DataAccess;

namespace WelraTro.Maintenance
{
    public class MaintenanceService : IMaintenanceService
    {
        private readonly IRepository<MaintenanceItem> _repository;
        private readonly IUnitOfWorkScopeFactory _unitOfWorkScopeFactory;

        public MaintenanceService(IRepository<MaintenanceItem> repository, IUnitOfWorkScopeFactory unitOfWorkScopeFactory)
        {
            _repository = repository;
            _unitOfWorkScopeFactory = unitOfWorkScopeFactory;
        }

        public void AddRequest(MaintenanceItem request)
        {
            _unitOfWorkScopeFactory.CreateAndSaveChanges(() =>
            {
                _repository.Create(request);
            });
        }

        public void AddRequests(IEnumerable<MaintenanceItem> requests)
        {
            // All requests are created inside one scope and saved by a single CreateAndSaveChanges
            // call.
            _unitOfWorkScopeFactory.CreateAndSaveChanges(() =>
            {
                foreach (var request in requests)
                {
                    _repository.Create(request);
                }
            });
        }

        public IEnumerable<MaintenanceItem> GetAllRequests(Func<MaintenanceItem, bool> filter)
        {
            return _unitOfWorkScopeFactory.CreateReadOnly(() =>
            {
                var requests = _repository.Read();

                // The filter is a delegate rather than an expression, so Where runs in memory over
                // every item that Read returns; ToList materializes the oldest-first result before
                // the read-only scope ends.
                return requests.Where(filter).OrderBy(x => x.InsertDate).ToList();
            });
        }

        public void DeleteRequestById(Guid id)
        {
            _unitOfWorkScopeFactory.CreateAndSaveChanges(() =>
            {
                _repository.Delete(x => x.Id == id);
            });
        }
    }
}
