// Seed loader for the local Parse Server: for each seed/*.json file
// ({ className, key, jsonFields?, rows }) it creates each row, or updates the row whose `key`
// field already holds the same value, so running it twice duplicates nothing.
// Fields named in jsonFields are stored as JSON text; a row's "_file" (a path in this folder)
// is uploaded through the Files API and stored in its "File" field.
// "@today", "@today+N" or "@today-N" in a text field becomes that local date (YYYY-MM-DD) at
// load time, so dated data (live matches, next matches) stays current.
const fs = require('fs');
const path = require('path');
const [url, masterKey] = process.argv.slice(2);
const appId = require('./config.json').appId;
const headers = { 'X-Parse-Application-Id': appId, 'X-Parse-Master-Key': masterKey };

async function call(method, route, body, type) {
  const res = await fetch(url + route, {
    method,
    headers: { ...headers, 'Content-Type': type || 'application/json' },
    body: body === undefined ? undefined : (type ? body : JSON.stringify(body)),
  });
  const json = await res.json();
  if (!res.ok) throw new Error(`${method} ${route}: ${JSON.stringify(json)}`);
  return json;
}

const pad = n => String(n).padStart(2, '0');
const dated = v => typeof v !== 'string' ? v : v.replace(/@today([+-]\d+)?/g, (_, n) => {
  const d = new Date();
  d.setDate(d.getDate() + Number(n || 0));
  return `${d.getFullYear()}-${pad(d.getMonth() + 1)}-${pad(d.getDate())}`;
});

async function main() {
  const dir = path.join(__dirname, 'seed');
  for (const name of fs.readdirSync(dir).filter(f => f.endsWith('.json')).sort()) {
    const seed = JSON.parse(fs.readFileSync(path.join(dir, name), 'utf8'));
    let created = 0, updated = 0;
    for (const row of seed.rows) {
      const obj = { ...row };
      delete obj._file;
      for (const f in obj) obj[f] = dated(obj[f]);
      for (const f of seed.jsonFields || []) if (obj[f] !== undefined) obj[f] = JSON.stringify(obj[f]);
      const where = encodeURIComponent(JSON.stringify({ [seed.key]: row[seed.key] }));
      const found = (await call('GET', `/classes/${seed.className}?where=${where}&limit=1`)).results[0];
      if (row._file && !(found && found.File)) {
        const file = await call('POST', '/files/' + path.basename(row._file),
          fs.readFileSync(path.join(__dirname, row._file)), 'audio/wav');
        obj.File = { __type: 'File', name: file.name, url: file.url };
      }
      if (found) { await call('PUT', `/classes/${seed.className}/${found.objectId}`, obj); updated++; }
      else { await call('POST', `/classes/${seed.className}`, obj); created++; }
    }
    console.log(`seed ${seed.className}: ${created} created, ${updated} updated`);
  }
}

main().catch(e => { console.error(e.message); process.exit(1); });
