// Cloud code of the local Parse Server (named as "cloud" in config.json): a purchase check stays in force,
// so only a request with the master key may change a device's full-version flag (CM_users2.IsFullVersion).
Parse.Cloud.beforeSave('CM_users2', request => {
  if (request.master || !request.object.dirty('IsFullVersion')) return;
  const prima = (request.original && request.original.get('IsFullVersion')) || false;
  if ((request.object.get('IsFullVersion') || false) !== prima)
    throw new Parse.Error(Parse.Error.OPERATION_FORBIDDEN, 'IsFullVersion changes only with the master key');
});
