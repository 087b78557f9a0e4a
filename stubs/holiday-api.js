// Stand-in for the holiday web service that the program calls (api.php?query=YYYY-M&resource_id=6018).
// It is not that service: it answers from the npm package chinese-days, for tests and local runs only.
const http = require('http');
const { holidays, workdays } = require('chinese-days/dist/chinese-days.json');

http.createServer((req, res) => {
  const [year, month] = new URL(req.url, 'http://127.0.0.1').searchParams.get('query').split('-');
  const prefix = `${year}-${month.padStart(2, '0')}-`;
  // status 1: a day off; status 2: a working day in lieu
  const days = [
    ...Object.entries(holidays).map(([date, info]) => ({ date, info, status: 1 })),
    ...Object.entries(workdays).map(([date, info]) => ({ date, info, status: 2 })),
  ].filter(day => day.date.startsWith(prefix)).sort((a, b) => a.date.localeCompare(b.date));
  const festivals = new Map();
  for (const { date, info, status } of days) {
    const name = info.split(',')[1];
    if (!festivals.has(name)) festivals.set(name, { name, list: [] });
    festivals.get(name).list.push({ date, status });
  }
  const holiday = [...festivals.values()];
  const data = holiday.length === 0 ? {} : { holiday: holiday.length === 1 ? holiday[0] : holiday };
  res.writeHead(200, { 'Content-Type': 'application/json; charset=utf-8' });
  res.end(JSON.stringify({ status: 0, data: [data] }));
}).listen(process.env.PORT || 8080, '127.0.0.1', () => console.log('listening'));
