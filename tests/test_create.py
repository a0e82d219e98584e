"""PyCreate (create.py) against a socket the test listens on, as the simulator would."""
import os
import socket
import sys
import unittest

sys.path.insert(0, os.path.join(os.path.dirname(__file__), '..', 'EclipsePluginInstaller', 'src'))
import create


class CreateTest(unittest.TestCase):
    def setUp(self):
        self.server = socket.create_server(('127.0.0.1', 0))
        self.robot = create.Create('127.0.0.1', self.server.getsockname()[1])
        self.peer = self.server.accept()[0]

    def tearDown(self):
        self.robot.close()
        self.peer.close()
        self.server.close()

    def receive(self, size):
        data = b''
        while len(data) < size:
            data += self.peer.recv(size - len(data))
        return data

    def test_drive_sends_velocity_and_radius_high_byte_first(self):
        self.robot.drive(-200, 500)
        self.assertEqual(self.receive(5), bytes([137, 0xFF, 0x38, 0x01, 0xF4]))

    def test_sensor_decodes_one_byte_unsigned_and_two_bytes_signed(self):
        self.peer.sendall(bytes([200]))
        self.assertEqual(self.robot.sensor(7), 200)
        self.assertEqual(self.receive(2), bytes([142, 7]))
        self.peer.sendall(bytes([0xFF, 0x9C]))
        self.assertEqual(self.robot.sensor(19), -100)
        self.assertEqual(self.receive(2), bytes([142, 19]))


if __name__ == '__main__':
    unittest.main()
