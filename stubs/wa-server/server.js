// Stand-in for the room server: rooms of players, relayed room messages and a clock, on socket.io.
// Usage: node server.js [port]   (listens on 127.0.0.1, default port 4567)
const http = require('http');
const crypto = require('crypto');
const { Server } = require('socket.io');

const port = Number(process.argv[2]) || 4567;
const server = http.createServer();
const io = new Server(server);
const startedAt = Date.now(); // the clock counts from the start, so lockstep stamps stay small
const rooms = new Map(); // room id -> { id, packageId, maxPlayers, started, members: [socket] }; members[0] is the master

function isWaiting(room, packageId) {
  return !room.started && room.members.length < room.maxPlayers && room.packageId === packageId;
}

function toOthers(room, socket, event, data) {
  room.members.filter((m) => m !== socket).forEach((m) => m.emit(event, data));
}

function enter(socket, room) {
  leave(socket);
  room.members.push(socket);
  socket.room = room;
  toOthers(room, socket, 'room_joined', { client_id: socket.userId });
  return { room_id: room.id, is_master: room.members[0] === socket };
}

function leave(socket) {
  const room = socket.room;
  if (!room) return;
  const wasMaster = room.members[0] === socket;
  room.members = room.members.filter((m) => m !== socket);
  socket.room = null;
  if (room.members.length === 0) {
    rooms.delete(room.id);
    return;
  }
  toOthers(room, socket, 'room_left', { client_id: socket.userId });
  if (wasMaster) toOthers(room, socket, 'master_changed', { master_id: room.members[0].userId });
}

io.on('connection', (socket) => {
  // Each handler gets the first argument (or {}) and answers the ack, if any, with one object.
  const on = (event, handler) => socket.on(event, (...args) => {
    const ack = typeof args[args.length - 1] === 'function' ? args.pop() : () => {};
    ack(handler(args[0] || {}));
  });

  on('auth', (data) => {
    socket.userId = data.user_id;
    socket.packageId = data.package_id;
    const inRoom = [...rooms.values()].some((r) => r.members.some((m) => m.userId === socket.userId));
    return { id: inRoom ? 'in_room' : 'not_in_room' };
  });

  on('get_rooms', () => ({
    room_ids: [...rooms.values()].filter((r) => isWaiting(r, socket.packageId)).map((r) => r.id)
  }));

  on('find_room', (data) => {
    let room = [...rooms.values()].find((r) => r !== socket.room && isWaiting(r, socket.packageId));
    if (!room) {
      room = { id: crypto.randomUUID(), packageId: socket.packageId, maxPlayers: data.max_players || 2, started: false, members: [] };
      rooms.set(room.id, room);
    }
    return enter(socket, room);
  });

  on('join', (data) => {
    const room = rooms.get(data.room_id);
    if (room && room === socket.room) return { room_id: room.id, is_master: room.members[0] === socket };
    if (!room || room.members.length >= room.maxPlayers) return {};
    return enter(socket, room);
  });

  on('leave', () => {
    leave(socket);
    return {};
  });

  on('room_message', (packet) => {
    if (socket.room) toOthers(socket.room, socket, 'room_message', packet);
    return {};
  });

  on('room_status', (data) => {
    if (socket.room && (data.status === 0 || data.status === 'start')) socket.room.started = true;
    return {};
  });

  on('time', () => ({ time: Date.now() - startedAt }));

  socket.on('disconnect', () => leave(socket));
});

server.listen(port, '127.0.0.1', () => console.log('listening on ' + port));
