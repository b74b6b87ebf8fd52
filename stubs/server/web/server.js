// Stands in for the outside web services the app reads: the news RSS feeds (and their article pages and images), a team's official site,
// the YouTube Data API v3 (search, videos) and its video pages, the Twitter API (app-only token, user timeline) and Google's OAuth
// userinfo. Every answer is built from the data files in ./data, read on each request. Node built-ins only.
// Usage: node server.js [port]   (default 1338, on 127.0.0.1)
'use strict';
const http = require('http');
const fs = require('fs');
const path = require('path');
const crypto = require('crypto');

const DATA = path.join(__dirname, 'data');
const PORT = Number(process.argv[2] || process.env.WEB_PORT || 1338);

const load = (name) => JSON.parse(fs.readFileSync(path.join(DATA, name), 'utf8'));
const xml = (s) => String(s).replace(/&/g, '&amp;').replace(/</g, '&lt;').replace(/>/g, '&gt;').replace(/"/g, '&quot;');
const html = (s) => xml(s).replace(/'/g, '&#39;');

// A time is ISO 8601, or relative to now: "-30m", "-3h", "-2d", or on today's UTC date: "@todayT14:26:00Z".
function time(s) {
  s = String(s).replace(/^@today/, new Date().toISOString().slice(0, 10));
  const m = /^-(\d+)([mhd])$/.exec(s);
  if (!m) return new Date(s);
  return new Date(Date.now() - Number(m[1]) * { m: 60e3, h: 3600e3, d: 86400e3 }[m[2]]);
}

function send(res, status, type, body) {
  res.writeHead(status, { 'Content-Type': type });
  res.end(body);
}
const json = (res, status, obj) => send(res, status, 'application/json; charset=utf-8', JSON.stringify(obj));
// An HTML page: its title (escaped here) and its body's markup.
const page = (res, title, body) => send(res, 200, 'text/html; charset=utf-8',
  `<!DOCTYPE html><html><head><meta charset="utf-8"><title>${html(title)}</title></head><body>${body}</body></html>`);

// A team in an address: its name in lower case without spaces ("hellasverona").
const teamIs = (name, team) => name.toLowerCase().replace(/ /g, '') === team.toLowerCase();

// ---- RSS feeds: /rss/<feed>[/<team>] ----
function rss(res, base, feedName, team) {
  const feed = load(path.join('feeds', feedName + '.json'));
  const items = feed.items
    .filter((i) => !team || (i.teams || []).some((t) => teamIs(t, team)))
    .sort((a, b) => time(b.published) - time(a.published));
  const out = items.map((i) => {
    const link = `${base}/news/${feedName}/${i.id}`;
    const img = i.image ? `${base}/img/${i.image}.png` : '';
    const image = !img ? '' : feed.imageTag === 'image'
      ? `<image><url>${xml(img)}</url></image>`
      : `<enclosure url="${xml(img)}" type="image/png" length="${fs.statSync(path.join(DATA, 'img', i.image + '.png')).size}"/>`;
    return `<item><title>${xml(i.title)}</title><link>${xml(link)}</link><guid isPermaLink="true">${xml(link)}</guid>` +
      `<description>${xml(i.summary)}</description><pubDate>${time(i.published).toUTCString()}</pubDate>${image}</item>`;
  });
  send(res, 200, 'application/rss+xml; charset=utf-8',
    `<?xml version="1.0" encoding="utf-8"?>\n<rss version="2.0"><channel><title>${xml(feed.title)}</title>` +
    `<link>${xml(base + '/rss/' + feedName)}</link><description>${xml(feed.description)}</description>` +
    `<language>${feed.language}</language>${out.join('\n')}</channel></rss>\n`);
}

function article(res, base, feedName, id) {
  const i = load(path.join('feeds', feedName + '.json')).items.find((x) => x.id === id);
  if (!i) return send(res, 404, 'text/plain', 'not found');
  page(res, i.title, `<h1>${html(i.title)}</h1>${i.image ? `<img src="${base}/img/${i.image}.png">` : ''}<p>${html(i.body)}</p>`);
}

// ---- A team's official site: /site/<team>, its newest headlines from the feeds ----
function site(res, team) {
  const items = fs.readdirSync(path.join(DATA, 'feeds')).flatMap((f) => load(path.join('feeds', f)).items)
    .filter((i) => (i.teams || []).some((t) => teamIs(t, team)))
    .sort((a, b) => time(b.published) - time(a.published));
  if (!items.length) return send(res, 404, 'text/plain', 'not found');
  const name = items[0].teams.find((t) => teamIs(t, team));
  page(res, name + ' - Sito ufficiale', `<h1>${html(name)}</h1><ul>${items.slice(0, 5).map((i) => `<li>${html(i.title)}</li>`).join('')}</ul>`);
}

// ---- YouTube Data API v3 ----
function youtubeError(res, status, reason, message) {
  json(res, status, { error: { code: status, message, errors: [{ message, domain: 'global', reason }] } });
}

function seconds(d) {
  const m = /^PT(?:(\d+)H)?(?:(\d+)M)?(?:(\d+)S)?$/.exec(d || '') || [];
  return (Number(m[1] || 0) * 60 + Number(m[2] || 0)) * 60 + Number(m[3] || 0);
}

function snippet(base, yt, v) {
  const channel = yt.channels.find((c) => c.id === v.channelId) || { title: '' };
  const thumb = (w, h) => ({ url: `${base}/img/${v.thumbnail || 'video'}.png`, width: w, height: h });
  return {
    publishedAt: time(v.published).toISOString(), channelId: v.channelId, title: html(v.title), description: html(v.description),
    thumbnails: { default: thumb(120, 90), medium: thumb(320, 180), high: thumb(480, 360) },
    channelTitle: channel.title, liveBroadcastContent: 'none',
  };
}

function youtube(res, base, what, q) {
  const yt = load('youtube.json');
  if (!yt.apiKeys.includes(q.get('key') || '')) return youtubeError(res, 400, 'keyInvalid', 'API key not valid. Please pass a valid API key.');
  if (what === 'videos') {
    const ids = (q.get('id') || '').split(',');
    const items = yt.videos.filter((v) => ids.includes(v.id)).map((v) => ({
      kind: 'youtube#video', id: v.id, snippet: snippet(base, yt, v),
      contentDetails: { duration: v.duration }, statistics: { viewCount: String(v.views || 0) },
    }));
    return json(res, 200, { kind: 'youtube#videoListResponse', items, pageInfo: { totalResults: items.length, resultsPerPage: items.length } });
  }
  const terms = (q.get('q') || '').toLowerCase().split(/\s+/).filter(Boolean);
  const channelId = q.get('channelId');
  const after = q.get('publishedAfter') ? new Date(q.get('publishedAfter')) : null;
  const before = q.get('publishedBefore') ? new Date(q.get('publishedBefore')) : null;
  const duration = q.get('videoDuration') || 'any';
  const max = Math.min(Math.max(Number(q.get('maxResults') || 5), 0), 50);
  const text = (v) => [v.title, v.description].concat(v.tags || []).join(' ').toLowerCase();
  const score = (v) => terms.filter((t) => v.title.toLowerCase().includes(t)).length;
  let found = yt.videos.filter((v) => {
    const s = seconds(v.duration);
    return terms.every((t) => text(v).includes(t)) && (!channelId || v.channelId === channelId) &&
      (!after || time(v.published) >= after) && (!before || time(v.published) <= before) &&
      (duration === 'any' || (duration === 'short' && s < 240) || (duration === 'medium' && s >= 240 && s <= 1200) || (duration === 'long' && s > 1200));
  });
  const newest = (a, b) => time(b.published) - time(a.published);
  const order = {
    date: newest, viewCount: (a, b) => (b.views || 0) - (a.views || 0) || newest(a, b), title: (a, b) => a.title.localeCompare(b.title),
  }[q.get('order')] || ((a, b) => score(b) - score(a) || newest(a, b));
  found = found.sort(order);
  json(res, 200, {
    kind: 'youtube#searchListResponse', regionCode: 'IT', pageInfo: { totalResults: found.length, resultsPerPage: max },
    items: found.slice(0, max).map((v) => ({ kind: 'youtube#searchResult', id: { kind: 'youtube#video', videoId: v.id }, snippet: snippet(base, yt, v) })),
  });
}

// ---- A video's watch page: /youtube/watch?v=<id>, its title and description ----
function watch(res, id) {
  const v = load('youtube.json').videos.find((x) => x.id === id);
  if (!v) return send(res, 404, 'text/plain', 'not found');
  page(res, v.title, `<h1>${html(v.title)}</h1><p>${html(v.description)}</p>`);
}

// ---- Twitter API: app-only bearer token, user timeline ----
const bearerFor = (app) => crypto.createHash('sha256').update(app.key + ':' + app.secret).digest('base64url');

function twitterToken(req, res, body) {
  const tw = load('twitter.json');
  const auth = /^Basic (.+)$/.exec(req.headers.authorization || '');
  const [key, secret] = auth ? Buffer.from(auth[1], 'base64').toString().split(':').map(decodeURIComponent) : [];
  const app = tw.apps.find((a) => a.key === key && a.secret === secret);
  if (!app || new URLSearchParams(body).get('grant_type') !== 'client_credentials')
    return json(res, 403, { errors: [{ code: 99, label: 'authenticity_token_error', message: 'Unable to verify your credentials' }] });
  json(res, 200, { token_type: 'bearer', access_token: bearerFor(app) });
}

function twitterTimeline(req, res, base, q) {
  const tw = load('twitter.json');
  const bearer = /^Bearer (.+)$/.exec(req.headers.authorization || '');
  if (!bearer || !tw.apps.some((a) => bearerFor(a) === bearer[1]))
    return json(res, 401, { errors: [{ code: 89, message: 'Invalid or expired token.' }] });
  const name = (q.get('screen_name') || '').toLowerCase();
  const user = tw.users.find((u) => u.screen_name.toLowerCase() === name);
  if (!user) return json(res, 404, { errors: [{ code: 34, message: 'Sorry, that page does not exist.' }] });
  const count = Math.min(Math.max(Number(q.get('count') || 20), 1), 200);
  const tweets = tw.tweets.filter((t) => t.user === user.screen_name).sort((a, b) => time(b.created_at) - time(a.created_at)).slice(0, count);
  json(res, 200, tweets.map((t) => {
    const link = t.link ? base + t.link : '';
    const d = time(t.created_at);
    const createdAt = d.toUTCString().replace(/^(\w+), (\d+) (\w+) (\d+) ([\d:]+) GMT$/, '$1 $3 $2 $5 +0000 $4');
    return {
      created_at: createdAt, id_str: t.id, text: link ? `${t.text} ${link}` : t.text, truncated: false,
      entities: {
        hashtags: (t.text.match(/#\w+/g) || []).map((h) => ({ text: h.slice(1) })),
        urls: link ? [{ url: link, expanded_url: link, display_url: link.replace(/^https?:\/\//, '') }] : [],
        media: t.image ? [{ type: 'photo', media_url_https: `${base}/img/${t.image}.png` }] : undefined,
      },
      user: { id: Number(user.id), id_str: user.id, name: user.name, screen_name: user.screen_name, profile_image_url_https: `${base}/img/${user.image}.png` },
      retweet_count: 0, favorite_count: 0, lang: 'it',
    };
  }));
}

// ---- Google OAuth2 userinfo: the signed-in account, for any bearer token ----
function userinfo(req, res, base) {
  if (!/^Bearer \S+$/.test(req.headers.authorization || ''))
    return json(res, 401, { error: { code: 401, message: 'Request is missing required authentication credential.', status: 'UNAUTHENTICATED' } });
  const u = Object.assign({}, load('google.json').users[0]);
  u.picture = `${base}/img/${u.picture}.png`;
  json(res, 200, u);
}

http.createServer((req, res) => {
  let body = '';
  req.on('data', (c) => { body += c; });
  req.on('end', () => {
    const url = new URL(req.url, `http://${req.headers.host || '127.0.0.1:' + PORT}`);
    const base = url.origin;
    const p = url.pathname.split('/').filter(Boolean).map(decodeURIComponent);
    const route = req.method + ' ' + p.slice(0, 3).join('/');
    try {
      if (p[0] === 'health') return send(res, 200, 'text/plain', 'ok');
      if (p.some((s) => !/^[\w.-]+$/.test(s) || s.startsWith('.'))) return send(res, 404, 'text/plain', 'not found');
      if (req.method === 'GET' && p[0] === 'rss' && p.length >= 2) return rss(res, base, p[1], p[2]);
      if (req.method === 'GET' && p[0] === 'news' && p.length === 3) return article(res, base, p[1], p[2]);
      if (req.method === 'GET' && p[0] === 'site' && p.length === 2) return site(res, p[1]);
      if (req.method === 'GET' && p[0] === 'img' && p.length === 2)
        return send(res, 200, 'image/png', fs.readFileSync(path.join(DATA, 'img', p[1])));
      if (req.method === 'GET' && p.join('/') === 'youtube/watch') return watch(res, url.searchParams.get('v'));
      if (route === 'GET youtube/v3/search' || route === 'GET youtube/v3/videos') return youtube(res, base, p[2], url.searchParams);
      if (route === 'POST twitter/oauth2/token') return twitterToken(req, res, body);
      if (req.method === 'GET' && p.join('/') === 'twitter/1.1/statuses/user_timeline.json') return twitterTimeline(req, res, base, url.searchParams);
      if (req.method === 'GET' && p.join('/') === 'google/oauth2/v2/userinfo') return userinfo(req, res, base);
      send(res, 404, 'text/plain', 'not found');
    } catch (e) {
      send(res, e.code === 'ENOENT' ? 404 : 500, 'text/plain', e.code === 'ENOENT' ? 'not found' : String(e));
    }
  });
}).listen(PORT, '127.0.0.1', () => console.log(`web stand-ins at http://127.0.0.1:${PORT}`));
